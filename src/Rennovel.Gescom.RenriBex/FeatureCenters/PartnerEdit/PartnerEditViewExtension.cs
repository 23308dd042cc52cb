/*
 * Adds a "Pianos" tab to the partner edit screen, hosting a grid of pianos tied to the view
 * model's PianosDetails. CreateTabs builds the tab and grid, wires grid events and toolbar buttons
 * to the view model, and subscribes to EntitiesLoaded, whose handler binds the grid's data source
 * to the loaded entities. The tab is hidden for suppliers when it is created and whenever the
 * partner type changes later. Activated reloads pianos once a template is selected, and OnShown
 * sets the export title, so both rely on CreateTabs having run first.
 */
using DevExpress.Data;
using DevExpress.Mvvm;
using DevExpress.Utils.MVVM;
using DevExpress.Xpo;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Rennovel.Framework.API.DevX.Extensions;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.API.Extensions.Views;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Controls;
using Rennovel.Framework.Controls.Grid;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.ViewModels.Extensions;
using System;
using System.Collections.Generic;

namespace Rennovel.Gescom.RenriBex
{
    public class PartnerEditViewExtension : PartnerEditViewExtension<PartnerViewModelExtension>, IPartnerExtension
    {
        /// <summary>
        /// Created in CreateTabs and used unchecked in OnShown and the EntitiesLoaded handler.
        /// </summary>
        private PianoTab _pianoTab;
        /// <summary>
        /// Stays null until CreateTabs runs, which is why OnPartnerTypeChanged tests it.
        /// </summary>
        private PXtraTabPage tab;

        public PartnerEditViewExtension()
        {
        }

        public PartnerEditViewExtension(PartnerViewModelExtension vm, MVVMContext context) : base(vm, context)
        {
        }

        public override void Activated()
        {
            base.Activated();

            // A template oid of zero or less means no template is chosen yet, so nothing is
            // reloaded.
            if (ViewModelExtension.PianosDetails.SelectedTemplateOid > 0)
            {
                ViewModelExtension.PianosDetails.Entities.Reload();
            }
        }

        public override void CreateBindings()
        {
            base.CreateBindings();
        }

        public override void CreateTabs(List<object> tabs)
        {
            tab = new PXtraTabPage()
            {
                Text = "Pianos",
                BeforeTabName = TabCoordonnesName
            };
            tabs.Add(tab);

            _pianoTab = new PianoTab
            {
                Dock = System.Windows.Forms.DockStyle.Fill
            };

            // The "as" cast gives null for a non-Partner entity, and the tab then stays visible.
            var partnerEntity = ViewModelExtension.EntityExtension.Entity as Partner;
            if (partnerEntity != null)
            {
                if (partnerEntity.Type == EPartnerType.Supplier)
                {
                    tab.PageVisible = false;
                }
            }

            _pianoTab.GridWithBar.Grid.ForceMultiSelect = false;
            _pianoTab.GridWithBar.ToolBar.BtnClose.Visibility = BarItemVisibility.Never;
            // The grid templates are looked up for the Piano class and scoped to the connected
            // user and their group.
            _pianoTab.GridWithBar.SetTemplateInfos(XpoTool.Instance.Dictionary.GetClassInfo(typeof(Models.Piano)), AppGescom.ConnectedUser.Oid, AppGescom.ConnectedUser.GroupOid, false);
            _pianoTab.GridWithBar.SetTemplateViewModel(ViewModelExtension.PianosDetails);

            // The grid's DataSource is bound only when this event fires, not while the tab is
            // being built.
            ViewModelExtension.PianosDetails.EntitiesLoaded += PianosDetails_EntitiesLoaded;

            // The TemplateOid picked in the toolbar goes into SelectedTemplateOid, the value that
            // Activated checks.
            ViewModelExtension.MvvmContext.WithEvent<PartnerViewModelExtension, TemplateBarManager, TemplateBarManagerEventArgs>(_pianoTab.GridWithBar.ToolBar.TemplateBarManager, nameof(TemplateBarManager.SelectedTemplateChanged))
                .SetBinding(x => x.PianosDetails.SelectedTemplateOid, args => args.TemplateOid);

            // Grid focus sends the row to FocusedRecord as a ViewRecord, and a change from the
            // view model moves the focused row to the row FindRow locates.
            ViewModelExtension.MvvmContext.WithEvent<PartnerViewModelExtension, ColumnView, FocusedRowObjectChangedEventArgs>(_pianoTab.GridWithBar.View, nameof(ColumnView.FocusedRowObjectChanged))
                .SetBinding(x => x.PianosDetails.FocusedRecord, args => args.Row as ViewRecord,
                (gView,entity) => gView.FocusedRowHandle = gView.FindRow(entity));

            // Only a left-button double click runs Edit, with FocusedEntity as the parameter, so
            // single clicks just move focus.
            ViewModelExtension.MvvmContext.WithEvent<PartnerViewModelExtension, RowCellClickEventArgs>(_pianoTab.GridWithBar.View, nameof(GridView.RowCellClick))
                .EventToCommand(x => x.PianosDetails.Edit(), x => x.PianosDetails.FocusedEntity,
                args => args.Clicks == 2 && args.Button == System.Windows.Forms.MouseButtons.Left);

            // On each selection change the whole set of selected rows is read again as
            // ViewRecords.
            ViewModelExtension.MvvmContext.WithEvent<PartnerViewModelExtension, SelectionChangedEventArgs>(
                _pianoTab.GridWithBar.View, nameof(GridView.SelectionChanged))
                .SetBinding(x => x.PianosDetails.SelectedRecords, e => _pianoTab.GridWithBar.View.GetSelectedEntities<ViewRecord>());

            ViewModelExtension.MvvmContext.BindCommand<PartnerViewModelExtension>(_pianoTab.GridWithBar.ToolBar.BtnAdd, x => x.NewPiano());
            ViewModelExtension.MvvmContext.BindCommand<PartnerViewModelExtension>(_pianoTab.GridWithBar.ToolBar.BtnRefresh, x => x.PianosDetails.RefreshData());
            ViewModelExtension.MvvmContext.BindCommand<PartnerViewModelExtension>(_pianoTab.GridWithBar.ToolBar.BtnEdit, x => x.PianosDetails.Edit());
            ViewModelExtension.MvvmContext.BindCommand<PartnerViewModelExtension>(_pianoTab.GridWithBar.ToolBar.BtnDelete, x => x.PianosDetails.Delete());

            tab.Controls.Add(_pianoTab);
            tab.VisibleChanged += (sender, e) =>
            {
                // The sender check keeps the flag tied to this page, and it is true only while
                // this page is the selected tab.
                if (sender is PXtraTabPage view && Equals(view, tab))
                    ViewModelExtension.IsPianoTabVisible = ReferenceEquals(tab.TabControl.SelectedTabPage, tab);
            };

            // The base call comes after the Pianos tab has been added to the list.
            base.CreateTabs(tabs);
        }

        public override void OnPartnerTypeChanged(bool isNotSupplier)
        {
            base.OnPartnerTypeChanged(isNotSupplier);
            // Passing false hides the tab, for example when the partner becomes a supplier.
            if (tab != null) tab.PageVisible = isNotSupplier;
        }

        public override void OnShown()
        {
            base.OnShown();

            // With a partner code of "C001" the title reads "Liste des pianos pour le client
            // C001".
            _pianoTab.GridWithBar.ExportText =
                "Liste des pianos pour le client " +
                ((Partner)ViewModelExtension.EntityExtension.Entity).Code;
        }

        private void PianosDetails_EntitiesLoaded(object sender, EventArgs e)
        {
            ViewModelExtension.MvvmContext.SetBinding<PGridControl, PartnerViewModelExtension, object>(_pianoTab.GridWithBar.Grid, x => x.DataSource, x => x.PianosDetails.Entities);
        }
    }
}
