using DevExpress.Data.Filtering;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpo;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.Controllers;
using Rennovel.Framework.Business.Controllers.Helper;
using Rennovel.Framework.Commons;
using Rennovel.Framework.Commons.CustomEventArgs;
using Rennovel.Framework.Commons.Delegates;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Interfaces.Interfaces.Model;
using Rennovel.Framework.Interfaces.Interfaces.ViewModel;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Models;
using Rennovel.Gescom.RenriBex.Models.NewEntities;
using System.Text;

namespace Rennovel.Gescom.RenriBex.ViewModels.Singles
{
    /// <summary>
    /// Emplacement piano
    /// </summary>
    public class PianoLocationViewModel : SingleEntityViewModel<PianoLocation>, IExportImportAuthorized
    {
        /// <summary>
        /// Evénement de génération de la liste des clients.
        /// </summary>
        public event XPViewGenerated CustomersGenerated;

        public bool LockPartner { get; set; }

        protected PianoLocationViewModel() : base(new PianoLocation(new PUnitOfWork())) { }
        protected PianoLocationViewModel(PianoLocation piano) : base(piano) { }

        public static PianoLocationViewModel Create(PianoLocation pianoLocation)
        {
            return ViewModelSource.Create(() => new PianoLocationViewModel(pianoLocation));
        }


        #region NewObject, EditObject

        /// <summary>
        /// Ajoute un nouveau client à partir du client sélectionné.
        /// </summary>
        public void AddNewCustomer()
        {
            IDocument document = GeneralViewModelHelper.AddNewXpoObject<Partner>(this.DocumentManagerService, this, EPartnerType.Client);
            PartnerViewModel partnerViewModel = document.Content as PartnerViewModel;
            if (partnerViewModel != null)
            {
                partnerViewModel.EntitySaved += (sender, e) => Entity.PartnerOid = partnerViewModel.Entity.Oid;
            }
        }

        public void EditCustomer()
        {
            GeneralViewModelHelper.EditXpoObject<Partner>(Entity.PartnerOid, this.DocumentManagerService, this);
        }


        #endregion NewObject, EditObject

        #region Export, Import

        /// <summary>
        /// Traite une propriété associée à une colonne lors de l'import.
        /// </summary>
        /// <param name="match">L'association Propriété / Colonne concernée</param>
        /// <param name="value">La valeur importée</param>
        public void HandleMatchedProperty(IMatchingProperty match, object value)
        {
        }

        /// <summary>
        /// Permet de renvoyer un objet modifié pour pouvoir le valider et le sauver par la suite
        /// </summary>
        /// <param name="subObject">Une sous-classe de XPBaseObject, typiquement trouvée par FindXpoObject</param>
        /// <param name="match">Une association Propriété / Colonne permettant de savoir quelle propriété fournit par l'import est concernée</param>
        /// <param name="value">La valeur de la propriété destination</param>
        /// <param name="canWriteValue">Paramètre out indiquant si la valeur donnée doit être affectée par import</param>
        /// <returns>Une sous-classe de XPBaseObject</returns>
        public XPBaseObject HandleXpoObject(XPBaseObject subObject, IMatchingProperty match, object value, out bool canWriteValue)
        {
            canWriteValue = true;
            return subObject;
        }

        /// <summary>
        /// Permet à l'implementation d'initialiser une nouvelle entité avec quelques valeurs de base
        /// Typiquement des dates système, des valeurs par défaut, etc...
        /// </summary>
        public void InitializeEntity()
        {
            this.InitializeNewEntity();
        }


        public bool SaveImport()
        {
            this.ShouldSave = false;

            return this.SaveCore();
        }

        /// <summary>
        /// Permet à l'implementation de valider l'entité avant de l'enregistrer
        /// </summary>
        /// <param name="e">Un argument permettant d'interrompre la validation, et de donner une indication de la raison</param>
        /// <param name="context">Un contexte quelconque, fourni par l'utilisateur appelant</param>
        public void ValidateImport(CancelWithReasonEventArgs e, object context)
        {
            StringBuilder stringBuilder = new StringBuilder();
            bool valid = Validate(stringBuilder);
            if (valid == false)
            {
                e.Cancel = true;
                e.Reason = stringBuilder.ToString();
            }
        }

        #endregion Export, Import

        protected override void EntityLoaded()
        {
            base.EntityLoaded();

            Entity.AddValidationPropertyDelegate(ValidateCode);
        }

        protected override string GetTitle()
        {
            return "Emplacement Piano - " + Entity.Code;
        }

        protected override string GetTitleForNewEntity()
        {
            return "Nouvel Emplacement Piano";
        }

        private bool IsUniqueCode(PianoLocation location, string code)
        {
            return GeneralViewModelHelper.IsStringPropertyUnique(location, nameof(location.Code), code);
        }

        /// <summary>
        /// Génère une XPView contenant les clients issues de la base de données.
        /// </summary>
        /// <param name="templateOid">optionnellement, Oid du modele contenant les parametres de la requete ; determine le contexte dans lequel la nomenclature doit s'effectuer</param>
        public void GenerateCustomers(CriteriaOperator critOperator, int? templateOid)
        {
            CriteriaOperator critClient = new GroupOperator(GroupOperatorType.And
                , critOperator, new GroupOperator(GroupOperatorType.Or, new BinaryOperator("Type", EPartnerType.Client), new BinaryOperator("Type", EPartnerType.ClientFournisseur)));
            GetXPView(typeof(Partner), critClient, templateOid, OnCustomersGenerated);
        }

        protected void OnCustomersGenerated(XPView view)
        {
            this.CustomersGenerated?.Invoke(this, new XPViewGeneratedEventArgs(view));
        }

        protected override void OnParameterChanged(object parameter)
        {
            if (parameter != null && parameter is Piano piano)
            {
                Entity.PartnerOid = piano.PartnerOid;
                LockPartner = true;
            }

            base.OnParameterChanged(parameter);
        }

        private void ValidateCode(object sender, string propertyName, DevExpress.XtraEditors.DXErrorProvider.ErrorInfo info)
        {
            if (sender is PianoLocation piano && propertyName == nameof(piano.Code))
            {
                bool result = IsUniqueCode(piano, piano.Code);
                if (result == false)
                {
                    info.ErrorText = @"Le code " + piano.Code + " existe déjà";
                    info.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                }
            }

        }
    }
}
