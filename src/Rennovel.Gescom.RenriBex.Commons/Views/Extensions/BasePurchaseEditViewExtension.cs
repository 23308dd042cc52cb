/*
 * Attaches a piano lookup editor to the piano column of a purchase document's line tree and keeps
 * it in step with the view model. Init, run by both constructors, creates the one lookup instance,
 * sets the lookup's data source from each XPView delivered by the PianosGenerated event, and binds
 * its add and edit buttons to the AddNewPiano and EditPiano commands. OnPopulateColumns then finds
 * the piano column, configures the lookup with GeneratePianos as its reload method and sets it as
 * that column's editor. It also hooks the tree's editable-change event, so the piano column can be
 * excluded when the tree is marked as disabled.
 */
using System;
using System.Linq;
using System.Windows;
using Rennovel.Framework.API;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.API.Views;
using Rennovel.Framework.Commons;
using Rennovel.Framework.Controls;
using DevExpress.Utils.MVVM;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using DevExpress.XtraRichEdit;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using Rennovel.Framework.Business.Extensions;
using Rennovel.Framework.Business.Services;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.Constants;
using Rennovel.Framework.Models;
using Rennovel.Framework.Models.Defaults;
using Rennovel.Framework.Interfaces.Interfaces.Controller;
using Rennovel.Framework.Interfaces.Interfaces.Model;
using Rennovel.Gescom.RenriBex.ViewModels.Extensions;
using Rennovel.Gescom.RenriBex.Models;

namespace Rennovel.Gescom.RenriBex.Views.Extensions
{
    public class BasePurchaseEditViewExtension : EditViewExtension<PurchaseDocumentViewModelExtension>, IPurchaseDocumentExtension
    {
        /// <summary>
        /// Created once in Init and reused by every OnPopulateColumns call; only its DataSource
        /// changes afterwards, each time PianosGenerated fires.
        /// </summary>
        private RepositoryItemLookUpField _repositoryLookupFieldItemPiano;
        /// <summary>
        /// Keeps the last subscribed closure, so a repeated OnPopulateColumns can remove it before
        /// adding a new one bound to the current piano column; without this, handlers would pile
        /// up.
        /// </summary>
        private EventHandler<Framework.Controls.Controls.CustomEventArgs.CustomEditableChangedEventArgs> _customEditableChanged;

        public BasePurchaseEditViewExtension()
        {
            Init();
        }

        public BasePurchaseEditViewExtension(PurchaseDocumentViewModelExtension vm, MVVMContext context) : base(vm, context)
        {
            Init();
        }

        public override void CreateBindings()
        {
            base.CreateBindings();
        }

        public override void CreateTabs(System.Collections.Generic.List<object> tabs)
        {
            base.CreateTabs(tabs);
        }


        public override void OnPopulateColumns(System.Collections.Generic.List<TemplateColumnTreeInfo> columns)
        {
            base.OnPopulateColumns(columns);

            // The first template column is used only to reach its tree list; the search below runs
            // over that tree's full column collection.
            if (columns.Count >= 1)
            {
                TreeListColumnCollection columnCollectionTreeLine = columns[0].TreeListColumn.TreeList.Columns;

                // Matching uses the full property name from XpoTool, so a column whose FieldName
                // is the bare "PianoOid" would not be found.
                string fullPropertyNamePianoOid = XpoTool.Instance.GetFullPropertyName("PianoOid");
                TreeListColumn pianoColumn = columnCollectionTreeLine.FirstOrDefault(x => x.FieldName == fullPropertyNamePianoOid);

                if (pianoColumn != null)
                {
                    _repositoryLookupFieldItemPiano.Name = "pianoLookup";
                    _repositoryLookupFieldItemPiano.DisplayMember = nameof(Piano.Code);
                    _repositoryLookupFieldItemPiano.ValueMember = nameof(Piano.Oid);
                    _repositoryLookupFieldItemPiano.DataSourceType = typeof(Piano);
                    // GeneratePianos is stored as the reload method; its results arrive through
                    // the PianosGenerated event handled below, not as a return value.
                    _repositoryLookupFieldItemPiano.SetMethodReloadXPViewAndLoadData(ViewModelExtension.GeneratePianos);

                    pianoColumn.ColumnEdit = _repositoryLookupFieldItemPiano;
                    pianoColumn.TreeList.RepositoryItems.Add(_repositoryLookupFieldItemPiano);
                    PTreeList treeList = (PTreeList)pianoColumn.TreeList;
                    // Removing the previous closure first means at most one subscription from this
                    // instance stays on the tree, even across repeated column population.
                    treeList.CustomEditableChanged -= _customEditableChanged;
                    _customEditableChanged = (object sender, Framework.Controls.Controls.CustomEventArgs.CustomEditableChangedEventArgs e) =>
                TreeList_CustomEditableChanged(sender, e, pianoColumn);
                    treeList.CustomEditableChanged += _customEditableChanged;
                }
            }
        }

        /// <summary>
        /// Runs from both constructors and dereferences ViewModelExtension and its MvvmContext, so
        /// both must be set before Init runs.
        /// </summary>
        private void Init()
        {
            //On s'abonne
            ViewModelExtension.PianosGenerated += ViewModelExtension_PianosGenerated;

            //On instencie
            _repositoryLookupFieldItemPiano = new RepositoryItemLookUpField();

            //On declare les commandes
            ViewModelExtension.MvvmContext.WithEvent<PurchaseDocumentViewModelExtension, EventArgs>(_repositoryLookupFieldItemPiano, "AddPressed")
                .EventToCommand(x => x.AddNewPiano());

            // Edit presses carry EditPressedEventArgs, so they need their own typed binding,
            // separate from the add binding above.
            ViewModelExtension.MvvmContext.WithEvent<PurchaseDocumentViewModelExtension, EditPressedEventArgs>(_repositoryLookupFieldItemPiano, "EditPressed")
                .EventToCommand(x => x.EditPiano());
        }

        /// <summary>
        /// When the tree is marked as disabled, adds the captured piano column to the event's
        /// TreeColumnsNotToHandle list; otherwise the event is left unchanged.
        /// </summary>
        private void TreeList_CustomEditableChanged(object sender, Framework.Controls.Controls.CustomEventArgs.CustomEditableChangedEventArgs e, TreeListColumn column)
        {
            if (((PTreeList)sender).IsMarkedAsDisabled)
            {
                e.TreeColumnsNotToHandle.Add(column);
            }
        }

        /// <summary>
        /// Replaces the lookup's rows with the freshly generated view each time the view model
        /// regenerates pianos.
        /// </summary>
        private void ViewModelExtension_PianosGenerated(object sender, Framework.Commons.CustomEventArgs.XPViewGeneratedEventArgs e)
        {
            _repositoryLookupFieldItemPiano.DataSource = e.XpView;
        }
    }
}
