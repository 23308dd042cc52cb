/*
 * Adds a "Cordes" tab page holding a RopeTab control to the item edit view. The page is visible
 * only while the item's family has the code "Cordes". CreateTabs builds the page, places it before
 * tabDetail, and subscribes to the entity's Changed event so visibility follows later family
 * changes. It binds the control only once the page is seen selected, then calls the base with the
 * page already in the list.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Rennovel.Gescom.RenriBex.ViewModels.Extensions;
using Rennovel.Framework.API.Views;
using Rennovel.Framework.API.Extensions.Interfaces;
using DevExpress.Utils.MVVM;
using DevExpress.XtraTab;
using Rennovel.Framework.Controls;
using Rennovel.Gescom.RenriBex.Controls;
using DevExpress.Xpo;


namespace Rennovel.Gescom.RenriBex.Views.Extensions
    {
    /// <summary>
    /// Cette extension permet de personnaliser les vues associées à un document.
    /// </summary>
    public class ItemEditViewExtension : EditViewExtension<ItemViewModelExtension>, IItemExtension
        {
        /// <summary>
        /// Assigned only in CreateTabs. Its bindings are set lazily through the VisibleChanged
        /// handler.
        /// </summary>
        private RopeTab ropeControl;
        /// <summary>
        /// Entity_Changed uses this page, which is safe because the subscription is made in
        /// CreateTabs after the page is created.
        /// </summary>
        private PXtraTabPage tabControl;

        public ItemEditViewExtension()
        {
        }

        /// <inheritdoc />
        public ItemEditViewExtension(ItemViewModelExtension ext, MVVMContext context) : base(ext, context)
        {
        }

        /// <inheritdoc />
        public override void CreateBindings() { base.CreateBindings(); }

        /// <inheritdoc />
        public override void CreateTabs(List<object> tabs)
            {
            #region Body

            tabControl = new PXtraTabPage("tabRope", "Cordes");
            tabControl.BeforeTabName = "tabDetail";

            tabs.Add(tabControl);

            // Each CreateTabs call adds another subscription to the same entity.
            ViewModelExtension.EntityExtension.Entity.Changed += Entity_Changed;

            ropeControl = new RopeTab((Models.Extensions.ItemExtension)ViewModelExtension.EntityExtension);
            ropeControl.Dock = System.Windows.Forms.DockStyle.Fill;

            // The page starts hidden and is shown just below only when the current family matches.
            tabControl.PageVisible = false;

            // Bindings are created the first time the page becomes visible while selected.
            // AlreadyBound stops a second binding on later visibility changes.
            tabControl.VisibleChanged += (sender, e) =>
                {
                    if (tabControl.TabControl.SelectedTabPage == tabControl)
                    {
                        if (!ropeControl.AlreadyBound)
                        {
                            ropeControl.SetBindings();
                        }

                    }
                };

            // The cast assumes the entity is an Item. A null Family gives null, so the page stays
            // hidden, and the match on "Cordes" is case-sensitive.
            if (((Framework.Models.Entities.Item)ViewModelExtension.EntityExtension.Entity).Family?.Code == "Cordes")
                {
                  tabControl.PageVisible = true;
                }

            tabControl.Controls.Add(ropeControl);

            // The base runs after the page has been added, so it sees the new page in the list.
            base.CreateTabs(tabs);
            #endregion
            }

        private void Entity_Changed(object sender, ObjectChangeEventArgs e)
            {
            var item = (Framework.Models.Entities.Item)ViewModelExtension.EntityExtension.Entity;
            // Only a Family change updates visibility. Setting the family to null or to another
            // code hides the page again.
            if (e.PropertyName == "Family")
                {
                if (item.Family != null && item.Family.Code == "Cordes")
                    {
                    tabControl.PageVisible = true;
                    }
                else
                    {
                    tabControl.PageVisible = false;
                    }
                }
            }
        }
    }
