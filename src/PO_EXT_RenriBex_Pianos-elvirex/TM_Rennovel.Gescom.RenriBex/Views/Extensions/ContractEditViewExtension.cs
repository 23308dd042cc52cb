/*
 * Customises the contract edit view. It adds a piano lookup to the piano column of the contract
 * lines tree. It also adds a button that calls the view model's SetMainLine, and draws the item
 * cell in bold for lines the view model reports as main. Init runs from both constructors. It
 * creates the one lookup item, assigns each generated XPView as the item's data source, reloads
 * the item through its own reload delegate when the partner changes, and routes AddPressed and
 * EditPressed to view model commands. OnPopulateColumns attaches the item to the column and keeps
 * a single CustomEditableChanged handler per tree. HandleTreeEvent adds the bold drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Rennovel.Gescom.RenriBex.ViewModels.Extensions;
using Rennovel.Framework.API.Views;
using Rennovel.Framework.API.Extensions.Interfaces;
using DevExpress.Utils.MVVM;
using DevExpress.XtraTab;
using Rennovel.Framework.Controls;
using DevExpress.XtraTreeList.Columns;
using Rennovel.Framework.Business.XPO;
using Rennovel.Gescom.RenriBex.Models;
using DevExpress.XtraTreeList.Nodes;
using Rennovel.Framework.Commons;
using DevExpress.XtraEditors.Container;
using Rennovel.Framework.API.Classes;
using Rennovel.Framework.API.Extensions.Views;
using Rennovel.Framework.Commons.CustomEventArgs;
using Rennovel.Framework.Controls.Controls.CustomEventArgs;
using Rennovel.Framework.Models.Classes.Documents.Interface;
using DevExpress.XtraTreeList;
using Rennovel.Framework.Interfaces.Interfaces.Model;
using System.Drawing;
using Rennovel.Framework.Interfaces.Interfaces.Event;

namespace Rennovel.Gescom.RenriBex.Views.Extensions
    {
    /// <summary>
    /// Cette extension permet de personnaliser les vues associées à un document.
    /// </summary>
    public class ContractEditViewExtension : ContractEditViewExtension<ContractViewModelExtension>, IContractExtension
        {
        /// <summary>
        /// Created in Init and reconfigured on every OnPopulateColumns call that finds the piano
        /// column. The partner-changed reload also goes through it.
        /// </summary>
        private RepositoryItemLookUpField _repositoryLookupFieldItem;
        /// <summary>
        /// Stays null until the first main line is drawn. After that, this one bold font is reused
        /// for every main-line cell.
        /// </summary>
        private Font _boldFont;
        /// <summary>
        /// Stores the last lambda subscribed, so it can be removed before a new one is added.
        /// </summary>
        private EventHandler<CustomEditableChangedEventArgs> _customEditableChanged;

        public ContractEditViewExtension()
            {
            Init();
            }

        /// <inheritdoc />
        public ContractEditViewExtension(ContractViewModelExtension vm, MVVMContext context) : base(vm, context)
            {
            Init();
            }

        /// <inheritdoc />
        public override void CreateTabs(List<object> tabs)
            {
            #region Body

            base.CreateTabs(tabs);

            #endregion
            }

        public override void HandleTreeEvent(TreeList treeList)
            {
            base.HandleTreeEvent(treeList);
            // Each call adds one more subscription for the given tree.
            treeList.CustomDrawNodeCell += TreeList_CustomDrawNodeCell;
            }

        /// <inheritdoc />
        public override void OnPopulateColumns(List<TemplateColumnTreeInfo> columns)
            {
            base.OnPopulateColumns(columns);
            if (columns.Count >= 1)
                {
                TreeListColumnCollection treeListColumns = columns[0].TreeListColumn.TreeList.Columns;
                string fullPropertyNamePiano = XpoTool.Instance.GetFullPropertyName(nameof(ContractLine.PianoOid));
                TreeListColumn column = treeListColumns.FirstOrDefault(x => x.FieldName == fullPropertyNamePiano);
                if (column != null)
                    {
                    _repositoryLookupFieldItem.Name = "pianoLookup";
                    _repositoryLookupFieldItem.DisplayMember = nameof(Piano.Code);
                    _repositoryLookupFieldItem.ValueMember = nameof(Piano.Oid);
                    _repositoryLookupFieldItem.DataSourceType = typeof(Piano);
                    _repositoryLookupFieldItem.SetMethodReloadXPViewAndLoadData(ViewModelExtension.GeneratePianos);
                    column.ColumnEdit = _repositoryLookupFieldItem;
                    column.TreeList.RepositoryItems.Add(_repositoryLookupFieldItem);

                    // Gestion des événements
                    PTreeList treeList = (PTreeList)column.TreeList;
                    treeList.CustomEditableChanged -= _customEditableChanged;
                    _customEditableChanged =
                        (sender, e) => TreeList_CustomEditableChanged(sender, e, column);
                    treeList.CustomEditableChanged += _customEditableChanged;
                    }
                }
            }

        /// <summary>
        /// Permet d'initialiser les données propres au document.
        /// </summary>
        private void Init()
            {
            #region body

            ViewModelExtension.PianosGenerated += ViewModelExtension_PianosGenerated;
            // A partner change reloads the piano list, as done in
            // ViewModelExtension_PartnerChanged.
            ViewModelExtension.PartnerChanged += ViewModelExtension_PartnerChanged;

            // Instanciation du repository dont le but est de gérer correctement la source et les opérations sur les pianos. Communication entre la vue et le modèle.
            _repositoryLookupFieldItem = new RepositoryItemLookUpField();
            ViewModelExtension.MvvmContext.WithEvent<ContractViewModelExtension, EventArgs>(_repositoryLookupFieldItem, "AddPressed").EventToCommand(x => x.AddNewPiano());

            ViewModelExtension.MvvmContext
                .WithEvent<ContractViewModelExtension, EditPressedEventArgs>(_repositoryLookupFieldItem, "EditPressed")
                .EventToCommand(x => x.EditPiano());

            // The button is only queued in ButtonsToAdd here, and its action is the view model's
            // SetMainLine. Cell bolding separately follows ViewModelExtension.IsMainLine.
            AddButtonData mainLine = new AddButtonData("Définir en tant que ligne principale", "btnMainLine") { ActionToExecute = ViewModelExtension.SetMainLine };
            ButtonsToAdd.Add(mainLine);
            #endregion
            }

        private void TreeList_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
            {
            // Only the ItemOid cell is restyled. Records that are not an IContractLine, or lines
            // with no Item, keep the default appearance.
            if (e.Column.FieldName == "ItemOid")
                {
                TreeList treeList = sender as TreeList;
                IContractLine line = treeList.GetDataRecordByNode(e.Node) as IContractLine;
                if (line != null && line.Item != null)
                    {
                    if (ViewModelExtension.IsMainLine(line))
                        {
                        // The bold font is built once from the first main-line cell's appearance
                        // font. Later cells reuse it even if their own base font differs.
                        e.Appearance.Font = _boldFont ??= new Font(e.Appearance.Font, FontStyle.Bold);
                        }
                    }
                }
            }

        private void TreeList_CustomEditableChanged(object sender, CustomEditableChangedEventArgs e, TreeListColumn column)
            {
            // The column is excluded from handling only while the tree is marked disabled.
            if (((PTreeList)sender).IsMarkedAsDisabled)
                {
                e.TreeColumnsNotToHandle.Add(column);
                }
            }

        private void ViewModelExtension_PartnerChanged(object sender, EventArgs e)
            {
            // The lookup reloads with its current operator and selected template Oid. If no reload
            // method has been set yet, for example because the piano column was never found, the
            // null-conditional call does nothing.
            _repositoryLookupFieldItem.MethodReloadXPView?.Invoke(_repositoryLookupFieldItem.CritOperator, _repositoryLookupFieldItem.SelectedTemplateOid);
            }

        private void ViewModelExtension_PianosGenerated(object sender, XPViewGeneratedEventArgs e)
            {
            _repositoryLookupFieldItem.DataSource = e.XpView;
            }
        }
    }
