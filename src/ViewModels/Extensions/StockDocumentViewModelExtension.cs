/*
 * Links pianos to stock document lines through two dynamic properties registered for
 * StockDocumentLine. One, with the extension name PianoOid, holds the key; the other, named Piano,
 * holds the object. After loading, each line's Piano object is copied into its key. Before saving,
 * each positive key is resolved back to a Piano in the document's session, so the commands work on
 * keys while persistence uses references. GeneratePianos fetches a piano view and passes it on
 * through PianosGenerated.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Xpo;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.API.Extensions.ViewModels;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.Controllers.Helper;
using Rennovel.Framework.Business.Controllers.Singles.BaseViewModels;
using Rennovel.Framework.Commons.CustomEventArgs;
using Rennovel.Framework.Commons.Delegates;
using Rennovel.Framework.Commons.ReflectionHelper;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces.Interfaces.Model;
using Rennovel.Framework.Models.Classes.Documents;
using Rennovel.Framework.Models.Classes.Documents.Interface;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Classes;
using Rennovel.Gescom.RenriBex.Models;
using Rennovel.Gescom.RenriBex.ViewModels.Singles;

namespace Rennovel.Gescom.RenriBex.ViewModels.Extensions;

public class StockDocumentViewModelExtension : SingleViewModelExtension<StockDocument>, IStockDocumentExtension
{
    /// <summary>
    /// Raised by OnPianosGenerated, the callback that GeneratePianos passes to GetXPView, with the
    /// resulting view.
    /// </summary>
    public event XPViewGenerated? PianosGenerated;

    [Command(CanExecuteMethodName = nameof(CanAddPiano))]
    public void AddNewPiano()
    {
        // The cast relies on the CanAddPiano check having passed, so the view model is a stock
        // document view model with a selected line.
        var stockDocVm = (BaseStockDocumentViewModel)ViewModel;
        // The line is captured now, so the piano's key is later written to this line even if the
        // selection changes before the piano is saved.
        var selectedLine = stockDocVm.SelectedLine;
        var newPianoData = new NewPianoData(stockDocVm.SelectedLine.ItemOid,
            stockDocVm.SelectedLine.Item?.DescriptionResume);
        var newPiano = GeneralViewModelHelper.AddNewXpoObject<Piano>(ViewModel.DocumentManagerService,
            ViewModel, newPianoData);
        var pianoViewModel = newPiano.Content as PianoViewModel;
        // The key is written only if the opened content is a PianoViewModel. Otherwise no handler
        // is attached and the line is left unchanged.
        if (pianoViewModel != null) pianoViewModel.EntitySaved += PianoVm_EntitySaved;

        void PianoVm_EntitySaved(object sender, EventArgs e)
        {
            // Writes the saved piano's Oid into the first PianoOid property found among the
            // StockDocumentLine entries, then stops.
            foreach (var prop in DynamicPropertyHelper.DynamicProperties.Where(x =>
                         x.Key == typeof(StockDocumentLine)))
            {
                var pianoProp = prop.Value.FirstOrDefault(x => x.PropertyExtensionName == "PianoOid");
                if (pianoProp == null) continue;
                var propInfo = selectedLine.GetType().GetProperty(pianoProp.PropertyName);
                propInfo?.SetValue(selectedLine,
                    ((PXPBaseObject)pianoViewModel.Entity).Oid);
                break;
            }
        }
    }

    public bool CanAddPiano()
    {
        return ViewModel is BaseStockDocumentViewModel stockDocVm && stockDocVm.SelectedLine != null;
    }

    /// <summary>
    /// Returns the result for the first group holding a PianoOid property. A missing property or a
    /// null value gives false, because null &gt; 0 is false, and a key of 0 also counts as no
    /// piano.
    /// </summary>
    public bool CanEditPiano()
    {
        if (!(ViewModel is BaseStockDocumentViewModel stockDocVm) || stockDocVm.SelectedLine == null) return false;
        foreach (var prop in DynamicPropertyHelper.DynamicProperties.Where(x =>
                     x.Key == typeof(StockDocumentLine)))
        {
            var pianoProp = prop.Value.FirstOrDefault(x => x.PropertyExtensionName == "PianoOid");
            if (pianoProp == null) continue;
            var pianoOid = stockDocVm.SelectedLine.GetType().GetProperty(pianoProp.PropertyName)
                ?.GetValue(stockDocVm.SelectedLine) as int?;
            return pianoOid > 0;
        }

        return false;
    }

    [Command(CanExecuteMethodName = nameof(CanEditPiano))]
    public void EditPiano()
    {
        var stockDocVm = (BaseStockDocumentViewModel)ViewModel;
        foreach (var prop in DynamicPropertyHelper.DynamicProperties.Where(x =>
                     x.Key == typeof(StockDocumentLine)))
        {
            var pianoProp = prop.Value.FirstOrDefault(x => x.PropertyExtensionName == "PianoOid");
            if (pianoProp == null) continue;
            // The direct cast to int relies on CanEditPiano having returned true, which requires a
            // non-null positive key.
            var pianoOid = (int)stockDocVm.SelectedLine.GetType().GetProperty(pianoProp.PropertyName)
                ?.GetValue(stockDocVm.SelectedLine);
            GeneralViewModelHelper.EditXpoObject<Piano>(pianoOid, ViewModel.DocumentManagerService, ViewModel);
            break;
        }
    }

    public void GeneratePianos(CriteriaOperator critOperator, int? templateOid)
    {
        ViewModel.GetXPView(typeof(Piano), critOperator, templateOid, OnPianosGenerated);
    }

    public override void OnAfterEntityLoaded()
    {
        foreach (ILineBase line in ((StockDocument)EntityExtension.Entity).LinesPoco)
        foreach (var prop in DynamicPropertyHelper.DynamicProperties.Where(x =>
                     x.Key == typeof(StockDocumentLine)))
            if (line.GetType().IsSubclassOf(typeof(StockDocumentLine)))
            {
                foreach (var pianoProperty in prop.Value)
                {
                    // For each line whose Piano property holds a loaded object, its Oid is copied
                    // into the PianoOid property. This keeps the key that the edit command reads
                    // in step with the stored reference.
                    if (pianoProperty.PropertyExtensionName.Equals("Piano"))
                    {
                        var pianoPropInfo = line.GetType().GetProperty(pianoProperty.PropertyName);
                        if (pianoPropInfo?.GetValue(line) is Piano loadedPiano)
                        {
                            var oidProp = prop.Value.FirstOrDefault(x =>
                                x.PropertyExtensionName == "PianoOid");
                            if (oidProp != null)
                            {
                                var propInfo = line.GetType().GetProperty(oidProp.PropertyName);
                                propInfo?.SetValue(line, loadedPiano.Oid);
                            }
                        }
                    }
                }
            }

        base.OnAfterEntityLoaded();
    }

    public override bool SaveCore()
    {
        try
        {
            foreach (ILineBase line in ((StockDocument)EntityExtension.Entity).LinesPoco)
            {
                // Every line is cast to StockDocumentLine. A line of another type throws and ends
                // in the catch below.
                var stockDocLine = (StockDocumentLine)line;
                foreach (var prop in DynamicPropertyHelper.DynamicProperties.Where(x =>
                             x.Key == typeof(StockDocumentLine)))
                {
                    foreach (var dynamicProperty in prop.Value)
                    {
                        if (dynamicProperty.PropertyExtensionName.Equals("PianoOid"))
                        {
                            // A missing property, a null value or a key of 0 or less leaves the
                            // line's Piano reference as it is.
                            if (stockDocLine.GetType().GetProperty(dynamicProperty.PropertyName)
                                    ?.GetValue(stockDocLine) is int pianoOid &&
                                pianoOid > 0)
                            {
                                // The piano is fetched in the document's own session, so the
                                // assigned reference belongs to the unit of work being saved.
                                var pianoObj = EntityExtension.Entity.Session.GetObjectByKey<Piano>(pianoOid);
                                var newProp = prop.Value.FirstOrDefault(x =>
                                    x.PropertyExtensionName == "Piano");
                                if (newProp != null)
                                {
                                    var propInfo = stockDocLine.GetType().GetProperty(newProp.PropertyName);
                                    propInfo?.SetValue(stockDocLine, pianoObj);
                                }
                            }
                        }
                    }
                }
            }

            // The base save runs only after every line's Piano reference has been set from its
            // key.
            return base.SaveCore();
        }
        catch (Exception e)
        {
            // Any failure, whether from syncing the references or from the base save, is shown in
            // a message box and reported as an unsuccessful save by returning false.
            MessageBox.Show(@"Erreur sauvegarde : " + e.Message, @"Erreur sauvegarde", MessageBoxButtons.OK,
                MessageBoxIcon.Error);
            return false;
        }
    }

    protected void OnPianosGenerated(XPView view)
    {
        PianosGenerated?.Invoke(this, new XPViewGeneratedEventArgs(view));
    }
}
