using System;
using System.Collections.Generic;
using System.Linq;
using Rennovel.Framework.API.Views;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraVerticalGrid.Rows;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Gescom.RenriBex.Controls;
using Rennovel.Framework.Commons.CustomEventArgs;
using Rennovel.Framework.Controls;
using Rennovel.Framework.Commons;
using DevExpress.Utils.MVVM;
using Rennovel.Framework.Business.XPO;
using Rennovel.Gescom.RenriBex.ViewModels.Extensions;
using Rennovel.Gescom.RenriBex.Models;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.API.Extensions.Views;

namespace Rennovel.Gescom.RenriBex.Views.Extensions
    {
    /// <summary>
    /// Cette extension permet de personnaliser les vues associées à un document.
    /// </summary>
    public class DetailLineViewExtension : DetaiLLineViewExtension<DetailLineViewModelExtension>, IDetailLineExtension
        {
        private RepositoryItemLookUpField _repositoryLookupFieldItem;
        private RepositoryItemLookUpField _repositoryLookupFieldItemTune;

        public DetailLineViewExtension()
            {
            Init();
            }

        /// <inheritdoc />
        public DetailLineViewExtension(DetailLineViewModelExtension vm, MVVMContext context) : base(vm, context)
            {
            Init();
            }

        public override void OnRowsPopulated(List<EditorRow> rows)
            {
            #region body

            List<Tuple<int, string>> rowsInfos = new List<Tuple<int, string>>();

            foreach (EditorRow row in rows)
                {
                rowsInfos.Add(new Tuple<int, string>(row.Properties.RowHandle, row.Properties.FieldName));
                }

            int pianoRowHandle = XpoTool.Instance.GetEditorRow(rowsInfos, ViewModelExtension.GetPianoOidExtensionName());
            EditorRow rowPiano = rows.FirstOrDefault(x => x.Properties.RowHandle == pianoRowHandle);
            if (rowPiano != null)
                {
                //Instanciation du repository dont le but est de gérer correctement la source et les opérations sur les pianos. Communication entre la vue et le modèle.
                _repositoryLookupFieldItem = new RepositoryItemLookUpField();
                _repositoryLookupFieldItem.Name = "pianoLookup";
                _repositoryLookupFieldItem.DisplayMember = nameof(Piano.Code);
                _repositoryLookupFieldItem.ValueMember = nameof(Piano.Oid);
                _repositoryLookupFieldItem.DataSourceType = typeof(Piano);
                _repositoryLookupFieldItem.SetMethodReloadXPViewAndLoadData(ViewModelExtension.GeneratePianos);

                rowPiano.Properties.RowEdit = _repositoryLookupFieldItem;
                rowPiano.Grid.RepositoryItems.Add(_repositoryLookupFieldItem);

                // Afin que la ligne soit en readonly alors on doit le faire de cette manière. 
                rowPiano.Properties.ReadOnly = true;
                rowPiano.Properties.AllowEdit = false;
                }

            if (ViewModelExtension.DocumentType == EDocumentCategoryType.INTERVENTION)
                {
                int tunerRowHandle = XpoTool.Instance.GetEditorRow(rowsInfos, "TuneOid");
                EditorRow rowTuner = rows.FirstOrDefault(x => x.Properties.RowHandle == tunerRowHandle);
                if (rowTuner != null)
                    {
                    //Instanciation du repository dont le but est de gérer correctement la source et les opérations sur les accords. Communication entre la vue et le modèle.
                    _repositoryLookupFieldItemTune = new RepositoryItemLookUpField();
                    _repositoryLookupFieldItemTune.Name = "tuneLookup";
                    _repositoryLookupFieldItemTune.DisplayMember = nameof(Tune.TunerNameAndDateVisit);
                    _repositoryLookupFieldItemTune.ValueMember = nameof(Tune.Oid);
                    _repositoryLookupFieldItemTune.DataSourceType = typeof(Tune);
                    _repositoryLookupFieldItemTune.SetMethodReloadXPViewAndLoadData(ViewModelExtension.GenerateTunes);

                    rowTuner.Properties.RowEdit = _repositoryLookupFieldItemTune;
                    rowTuner.Grid.RepositoryItems.Add(_repositoryLookupFieldItemTune);
                    }
                }
            #endregion
            }

        /// <summary>
        /// Permet d'initialiser les données propres au document.
        /// </summary>
        private void Init()
            {
            #region Body

            ViewModelExtension.PianosGenerated += ViewModelExtension_PianosGenerated;
            ViewModelExtension.TunersGenerated += ViewModelExtension_TunersGenerated;
            #endregion
            }

        /// <summary>
        /// Permet de mettre a jour le repository pour les pianos
        /// </summary>
        /// <param name="sender">L'expediteur de l'evenement.</param>
        /// <param name="e">Les données de l'événement.</param>
        private void ViewModelExtension_PianosGenerated(object sender, XPViewGeneratedEventArgs e)
            {
            _repositoryLookupFieldItem.DataSource = e.XpView;
            }

        /// <summary>
        /// Permet de mettre a jour le repository pour les accords
        /// </summary>
        /// <param name="sender">L'expediteur de l'evenement.</param>
        /// <param name="e">Les données de l'événement.</param>
        private void ViewModelExtension_TunersGenerated(object sender, XPViewGeneratedEventArgs e)
            {
            _repositoryLookupFieldItemTune.DataSource = e.XpView;
            }
        }
    }
