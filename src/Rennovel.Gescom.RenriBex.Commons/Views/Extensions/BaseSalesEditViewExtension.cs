/*
 * Equips a sales document's line tree with piano and tune lookup editors and keeps their lists in
 * step with view-model events. Init creates both lookups, binds their add and edit buttons to
 * view-model commands, and subscribes to view-model events. Those events either trigger a lookup's
 * reload method or deliver a new XPView as the lookup's data source. OnPopulateColumns attaches
 * the lookups to the columns whose field names match the full PianoOid and TuneOid property names,
 * and hooks tree events. Through these hooks a line whose piano id is below 1 shows its tune cell
 * with the read-only background and refuses to open the tune editor. OnShown loads the piano list
 * once the view is displayed.
 */
using System;
using System.Windows;
using Rennovel.Framework.API;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.API.Views;
using Rennovel.Framework.Commons;
using Rennovel.Framework.Commons.CustomEventArgs;
using Rennovel.Framework.Controls;
using DevExpress.Utils.MVVM;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using DevExpress.XtraRichEdit;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using Rennovel.Framework.Business;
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
using System.ComponentModel;
using System.Linq;

namespace Rennovel.Gescom.RenriBex.Views.Extensions
{
    public class BaseSalesEditViewExtension : EditViewExtension<SalesDocumentViewModelExtension>, ISalesDocumentExtension
    {
        /// <summary>
        /// Shared piano editor; configured in OnPopulateColumns, and reloaded from several
        /// view-model events (item, partner, piano-created, refresh requests) and from OnShown.
        /// </summary>
        private RepositoryItemLookUpField _repositoryLookupFieldItemPiano;
        /// <summary>
        /// Last closure subscribed to CustomEditableChanged, kept so it can be removed before a new
        /// one capturing the current piano column is added.
        /// </summary>
        private EventHandler<Framework.Controls.Controls.CustomEventArgs.CustomEditableChangedEventArgs> _customEditableChanged;
        /// <summary>
        /// Shared tune editor; its list is reloaded when the piano or the selected line changes,
        /// and replaced when TunesGenerated fires.
        /// </summary>
        private RepositoryItemLookUpField _repositoryLookupFieldItemTune;

        public BaseSalesEditViewExtension()
        {
            Init();
        }

        public BaseSalesEditViewExtension(SalesDocumentViewModelExtension vm, MVVMContext context) : base(vm, context)
        {
            Init();
        }

        public override void CreateTabs(System.Collections.Generic.List<object> tabs)
        {
            base.CreateTabs(tabs);
        }

        public override void OnPopulateColumns(System.Collections.Generic.List<TemplateColumnTreeInfo> columns)
        {
            base.OnPopulateColumns(columns);

            if (columns.Count >= 1)
            {

                TreeListColumnCollection columnCollectionTreeLine = columns[0].TreeListColumn.TreeList.Columns;
                // Each tree handler is removed before it is added, so repeated column population
                // leaves one subscription per handler on this tree.
                columnCollectionTreeLine.TreeList.CustomDrawNodeCell -= TreeList_CustomDrawNodeCell;
                columnCollectionTreeLine.TreeList.CustomDrawNodeCell += TreeList_CustomDrawNodeCell;

                columnCollectionTreeLine.TreeList.ShowingEditor -= TreeList_ShowingEditor;
                columnCollectionTreeLine.TreeList.ShowingEditor += TreeList_ShowingEditor;

                columnCollectionTreeLine.TreeList.ShownEditor -= TreeList_ShownEditor;
                columnCollectionTreeLine.TreeList.ShownEditor += TreeList_ShownEditor;

                // Column matching uses XpoTool's full property name; the cell-drawing and editor
                // handlers below resolve the same names again per call.
                string fullPropertyNamePianoOid = XpoTool.Instance.GetFullPropertyName("PianoOid");
                TreeListColumn pianoColumn = columnCollectionTreeLine.FirstOrDefault(x => x.FieldName == fullPropertyNamePianoOid);

                if (pianoColumn != null)
                {
                    _repositoryLookupFieldItemPiano.Name = "pianoLookup";
                    _repositoryLookupFieldItemPiano.DisplayMember = nameof(Piano.Code);
                    _repositoryLookupFieldItemPiano.ValueMember = nameof(Piano.Oid);
                    _repositoryLookupFieldItemPiano.DataSourceType = typeof(Piano);
                    // GeneratePianos becomes the reload method that the event handlers and OnShown
                    // invoke; its result returns through PianosGenerated.
                    _repositoryLookupFieldItemPiano.SetMethodReloadXPViewAndLoadData(ViewModelExtension.GeneratePianos);

                    pianoColumn.ColumnEdit = _repositoryLookupFieldItemPiano;
                    pianoColumn.TreeList.RepositoryItems.Add(_repositoryLookupFieldItemPiano);
                    PTreeList treeList = (PTreeList)pianoColumn.TreeList;
                    treeList.CustomEditableChanged -= _customEditableChanged;
                    _customEditableChanged = (object sender, Framework.Controls.Controls.CustomEventArgs.CustomEditableChangedEventArgs e) =>
                 TreeList_CustomEditableChanged(sender, e, pianoColumn);
                    treeList.CustomEditableChanged += _customEditableChanged;
                }


                // The tune setup runs independently of whether the piano column was found.
                string fullPropertyNameTuneOid = XpoTool.Instance.GetFullPropertyName("TuneOid");
                TreeListColumn tuneColumn = columnCollectionTreeLine.FirstOrDefault(x => x.FieldName == fullPropertyNameTuneOid);

                if (tuneColumn != null)
                {
                    _repositoryLookupFieldItemTune.Name = "tuneLookup";
                    // Unlike the piano lookup, the tune lookup is also given the owning view
                    // model, cast to BaseViewModel.
                    _repositoryLookupFieldItemTune.ViewModel = (BaseViewModel)ViewModelExtension.ViewModel;
                    _repositoryLookupFieldItemTune.DisplayMember = nameof(Tune.TunerNameAndDateVisit);
                    _repositoryLookupFieldItemTune.ValueMember = nameof(Tune.Oid);
                    _repositoryLookupFieldItemTune.DataSourceType = typeof(Tune);
                    // GenerateTunes is the reload method used on piano and selected-line changes;
                    // results arrive via TunesGenerated.
                    _repositoryLookupFieldItemTune.SetMethodReloadXPViewAndLoadData(ViewModelExtension.GenerateTunes);

                    tuneColumn.ColumnEdit = _repositoryLookupFieldItemTune;
                    tuneColumn.TreeList.RepositoryItems.Add(_repositoryLookupFieldItemTune);
                }

            }
        }

        public override void OnShown()
        {
            base.OnShown();

            // Triggers the piano reload once the view is displayed; the null-conditional call does
            // nothing if OnPopulateColumns has not set a reload method.
            if (_repositoryLookupFieldItemPiano != null)
            {
                _repositoryLookupFieldItemPiano.MethodReloadXPView?.Invoke(_repositoryLookupFieldItemPiano.CritOperator, _repositoryLookupFieldItemPiano.SelectedTemplateOid);
            }
        }

        /// <summary>
        /// Runs from both constructors and dereferences ViewModelExtension and its MvvmContext, so
        /// both must be set by then.
        /// </summary>
        private void Init()
        {
            //On s'abonne
            ViewModelExtension.TunesGenerated += ViewModelExtension_TunesGenerated;
            ViewModelExtension.PartnerChanged += ViewModelExtension_PartnerChanged;
            ViewModelExtension.PianoChanged += ViewModelExtension_PianoChanged;
            ViewModelExtension.ItemChanged += ViewModelExtension_ItemChanged;
            ViewModelExtension.NeedPianosRefresh += ViewModelExtension_NeeddPianosRefresh;
            ViewModelExtension.PianosGenerated += ViewModelExtension_PianosGenerated;
            ViewModelExtension.SelectedLineChanged += ViewModelExtension_SelectedLineChanged;
            ViewModelExtension.PianoCreated += ViewModelExtension_PianoCreated;

            ////On instencie
            _repositoryLookupFieldItemPiano = new RepositoryItemLookUpField();
            // The piano lookup is made to accept an empty value, so a line may be left without a
            // piano; the tune lookup gets no such setting.
            _repositoryLookupFieldItemPiano.AllowNull();
            _repositoryLookupFieldItemTune = new RepositoryItemLookUpField();

            //On declare les commandes
            ViewModelExtension.MvvmContext.WithEvent<SalesDocumentViewModelExtension, EventArgs>(_repositoryLookupFieldItemPiano, "AddPressed")
               .EventToCommand(x => x.AddNewPiano());


            ViewModelExtension.MvvmContext.WithEvent<SalesDocumentViewModelExtension, EditPressedEventArgs>(_repositoryLookupFieldItemPiano, "EditPressed")
                .EventToCommand(x => x.EditPiano());

            // Tune buttons are bound to their own commands, mirroring the piano bindings above.
            ViewModelExtension.MvvmContext.WithEvent<SalesDocumentViewModelExtension, EventArgs>(_repositoryLookupFieldItemTune, "AddPressed")
              .EventToCommand(x => x.AddNewTune());

            ViewModelExtension.MvvmContext.WithEvent<SalesDocumentViewModelExtension, EditPressedEventArgs>(_repositoryLookupFieldItemTune, "EditPressed")
                .EventToCommand(x => x.EditTune());
        }

        /// <summary>
        /// Paints the tune cell of a line with the read-only background when its piano id is below
        /// 1; for example 0 greys the cell, 5 leaves the default look.
        /// </summary>
        private void TreeList_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            TreeList treeLine = sender as TreeList;
            ILine line = treeLine.GetDataRecordByNode(e.Node) as ILine;

            if (line != null)
            {
                string fullPropertyNameTuneOid = XpoTool.Instance.GetFullPropertyName("TuneOid");
                if (e.Column.FieldName == fullPropertyNameTuneOid)
                {
                    string fullPropertyNamePianoOid = XpoTool.Instance.GetFullPropertyName("PianoOid");

                    // The piano id is read by reflection using the full property name on the
                    // line's runtime type and cast to int.
                    int pianoOid = (int)line.GetType().GetProperty(fullPropertyNamePianoOid).GetValue(line);
                    if (pianoOid < 1)
                    {
                        e.Appearance.BackColor = ControlHelper.ReadOnlyBackgroundColor;
                    }
                }
            }
        }

        private void TreeList_CustomEditableChanged(object sender, Framework.Controls.Controls.CustomEventArgs.CustomEditableChangedEventArgs e, TreeListColumn column)
        {
            if (((PTreeList)sender).IsMarkedAsDisabled)
            {
                e.TreeColumnsNotToHandle.Add(column);
            }
        }

        /// <summary>
        /// Cancels opening the editor on the tune column when the focused line's piano id is below
        /// 1, matching the grey cell drawn above; other columns are not affected.
        /// </summary>
        private void TreeList_ShowingEditor(object sender, CancelEventArgs e)
        {
            TreeList currTreeline = sender as TreeList;
            ILine currLine = currTreeline.GetDataRecordByNode(currTreeline.FocusedNode) as ILine;

            string fullPropertyNameTuneOid = XpoTool.Instance.GetFullPropertyName("TuneOid");
            if (currTreeline.FocusedColumn.FieldName == fullPropertyNameTuneOid)
            {
                string fullPropertyNamePianoOid = XpoTool.Instance.GetFullPropertyName("PianoOid");

                int pianoOid = (int)currLine.GetType().GetProperty(fullPropertyNamePianoOid).GetValue(currLine);
                if (pianoOid < 1)
                {
                    e.Cancel = true;
                }
            }
        }

        private void TreeList_ShownEditor(object sender, EventArgs e)
        {
            TreeList currTreeline = sender as TreeList;
            string fullPropertyNamePianoOid = XpoTool.Instance.GetFullPropertyName("PianoOid");
            if (currTreeline.FocusedColumn.FieldName == fullPropertyNamePianoOid)
            {
                LookUpField currLookup = currTreeline.ActiveEditor as LookUpField;
                bool needReloadPiano = currLookup == _repositoryLookupFieldItemPiano.OwnerEdit;

                if (currLookup != null)
                {
                }
            }
        }

        /// <summary>
        /// Item changes reload the piano list with the lookup's current operator and selected
        /// template id.
        /// </summary>
        private void ViewModelExtension_ItemChanged(object sender, EventArgs e)
        {
            if (_repositoryLookupFieldItemPiano != null)
            {
                _repositoryLookupFieldItemPiano.MethodReloadXPView?.Invoke(_repositoryLookupFieldItemPiano.CritOperator, _repositoryLookupFieldItemPiano.SelectedTemplateOid);
            }
        }

        /// <summary>
        /// Same reload as on an item change, without the null check on the lookup.
        /// </summary>
        private void ViewModelExtension_NeeddPianosRefresh(object sender, EventArgs e)
        {
            _repositoryLookupFieldItemPiano.MethodReloadXPView?.Invoke(_repositoryLookupFieldItemPiano.CritOperator, _repositoryLookupFieldItemPiano.SelectedTemplateOid);
        }

        /// <summary>
        /// A partner change reloads the piano list; the null-conditional call skips it until a
        /// reload method is set.
        /// </summary>
        private void ViewModelExtension_PartnerChanged(object sender, EventArgs e)
        {

            _repositoryLookupFieldItemPiano.MethodReloadXPView?.Invoke(_repositoryLookupFieldItemPiano.CritOperator, _repositoryLookupFieldItemPiano.SelectedTemplateOid);
        }

        /// <summary>
        /// A piano change reloads the tune list, since the available tunes follow the chosen piano.
        /// </summary>
        private void ViewModelExtension_PianoChanged(object sender, EventArgs e)
        {
            Console.WriteLine("View Piano Changed");
            _repositoryLookupFieldItemTune.MethodReloadXPView?.Invoke( _repositoryLookupFieldItemTune.CritOperator, _repositoryLookupFieldItemTune.SelectedTemplateOid);
        }

        /// <summary>
        /// Reloads the piano list only when the created piano comes with a current line; otherwise
        /// nothing happens.
        /// </summary>
        private void ViewModelExtension_PianoCreated(object sender, ViewModels.Extensions.CustomEventArgs.PianoCreatedEventArgs e)
        {
            if (e.CurrentLine != null)
            {
                _repositoryLookupFieldItemPiano.MethodReloadXPView?.Invoke(_repositoryLookupFieldItemPiano.CritOperator, _repositoryLookupFieldItemPiano.SelectedTemplateOid);
            }
        }

        /// <summary>
        /// Installs the freshly generated view as the piano lookup's data source.
        /// </summary>
        private void ViewModelExtension_PianosGenerated(object sender, XPViewGeneratedEventArgs e)
        {
            _repositoryLookupFieldItemPiano.DataSource = e.XpView;
        }

        private void ViewModelExtension_PianosGenerated1(object sender, XPViewGeneratedEventArgs e, LookUpField lookup)
        {
            lookup.Properties.DataSource = e.XpView;
        }

        /// <summary>
        /// Changing the selected line reloads the tune list, but only once OnPopulateColumns has
        /// given the tune lookup a reload method.
        /// </summary>
        private void ViewModelExtension_SelectedLineChanged(object sender, EventArgs e)
        {
            if (_repositoryLookupFieldItemTune != null && _repositoryLookupFieldItemTune.MethodReloadXPView != null)
            {
                _repositoryLookupFieldItemTune.MethodReloadXPView?.Invoke(_repositoryLookupFieldItemTune.CritOperator, _repositoryLookupFieldItemTune.SelectedTemplateOid);
            }

            if (_repositoryLookupFieldItemPiano != null)
            {

            }
        }

        /// <summary>
        /// Installs the freshly generated view as the tune lookup's data source.
        /// </summary>
        private void ViewModelExtension_TunesGenerated(object sender, XPViewGeneratedEventArgs e)
        {
            _repositoryLookupFieldItemTune.DataSource = e.XpView;
        }
    }
}
