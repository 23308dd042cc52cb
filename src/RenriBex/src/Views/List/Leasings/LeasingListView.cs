/*
 * A read-only grid list of Leasing records split into tabs by status. The constructor maps each
 * leasing to its Status as an int through ForeignKeyExpression and starts on the All tab. InitTabs
 * adds one page per status. When the tab selection changes, each status page is paired with a
 * numeric FilterValue and an ELeasingListTab on the view model before the base handler runs.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using DevExpress.Data.Filtering;
using DevExpress.XtraBars;
using DevExpress.XtraTab;
using Rennovel.Framework.Business;
using Rennovel.Framework.Controls;
using Rennovel.Framework.View;
using Rennovel.Gescom.RenriBex.Enums;
using Rennovel.Gescom.RenriBex.Models.NewEntities;
using Rennovel.Gescom.RenriBex.ViewModels.Actions;
using Rennovel.Gescom.RenriBex.ViewModels.Collections;

namespace Rennovel.Gescom.RenriBex.Views.List
{
    public partial class LeasingListView : BaseReadOnlyGridView<LeasingListReadOnlyViewModel, Leasing>
    {
        /// <summary>
        /// Constructeur vide pour le designer
        /// </summary>
        public LeasingListView()
        {
            InitializeComponent();
            Name = nameof(LeasingListView);
            // The duplicate action is hidden for this list.
            BtnDuplicate.Visibility = BarItemVisibility.Never;

            // The enum Status is cast to int so that it can be compared with the numeric
            // FilterValue values assigned per tab.
            FluentAPI.ViewModel.ForeignKeyExpression = x => (int)x.Status;
            Fluent.ViewModel.FocusedTab = ELeasingListTab.All;
        }

        public LeasingListView(AppPerfPreLoad appPerfPreLoad) : this()
        {
        }

        protected override void InitTabs()
        {
            // The first argument is the same resource constant that TabControl_SelectedPageChanged
            // compares with e.Page.Name, so changing one without the other leaves that tab
            // unmatched.
            PXtraTabPage BtestPage = new PXtraTabPage(Rennovel.Gescom.RenriBex.Views.Resources.TabPages.LeasingListInTheStudy, "A l'étude");
            this.AddPage(BtestPage);
            this.AddPage(new PXtraTabPage(Rennovel.Gescom.RenriBex.Views.Resources.TabPages.LeasingListInAnalysis, "En cours d'analyse"));
            this.AddPage(new PXtraTabPage(Rennovel.Gescom.RenriBex.Views.Resources.TabPages.LeasingListAccepted, "Acceptées"));
            this.AddPage(new PXtraTabPage(Rennovel.Gescom.RenriBex.Views.Resources.TabPages.LeasingListDenied, "Refusées"));

            // The base call runs only after the four status pages are added.
            base.InitTabs();
        }

        protected override void TabControl_SelectedPageChanged(object sender, TabPageChangedEventArgs e)
        {
            // For example, selecting the page named LeasingListAccepted sets FilterValue to 3 and
            // FocusedTab to Accepted. A page whose name matches none of these changes neither
            // value.
            if (e.Page.Name.Equals(Rennovel.Gescom.RenriBex.Views.Resources.TabPages.LeasingListInTheStudy))
            {
                FluentAPI.ViewModel.FilterValue = 1;
                FluentAPI.ViewModel.FocusedTab = ELeasingListTab.InTheStudy;
            }
            else if (e.Page.Name.Equals(Rennovel.Gescom.RenriBex.Views.Resources.TabPages.LeasingListInAnalysis))
            {
                FluentAPI.ViewModel.FilterValue = 2;
                FluentAPI.ViewModel.FocusedTab = ELeasingListTab.InAnalysis;
            }
            else if (e.Page.Name.Equals(Rennovel.Gescom.RenriBex.Views.Resources.TabPages.LeasingListAccepted))
            {
                FluentAPI.ViewModel.FilterValue = 3;
                FluentAPI.ViewModel.FocusedTab = ELeasingListTab.Accepted;
            }
            else if (e.Page.Name.Equals(Rennovel.Gescom.RenriBex.Views.Resources.TabPages.LeasingListDenied))
            {
                FluentAPI.ViewModel.FilterValue = 4;
                FluentAPI.ViewModel.FocusedTab = ELeasingListTab.Denied;
            }
            else if (e.Page.Name.Equals(Rennovel.Gescom.RenriBex.Views.Resources.TabPages.ListAll))
            {
                // Only FocusedTab is set here, so FilterValue keeps whatever value was last
                // assigned.
                FluentAPI.ViewModel.FocusedTab = ELeasingListTab.All;
            }
        
            // The base handler runs after the view-model values are set, so it sees the new
            // FilterValue and FocusedTab.
            base.TabControl_SelectedPageChanged(sender, e);
        }
    }
}
