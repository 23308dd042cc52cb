/*
 * Adds two actions to a bank's edit view: one creates a leasing partner for the bank and the other
 * opens that partner. Each action's visibility depends on whether the bank's "LeasingPartner"
 * member, read by name through XpoTool, is null. Creation builds the partner in a separate
 * PUnitOfWork, links it to the bank through "LeasingBank" and saves it through its own view model.
 * It then fetches the partner into the view model's unit of work, stores it on the bank and saves
 * the bank. Both paths open the partner through the view model's document manager service.
 */
using DevExpress.Xpo;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.API.Extensions.ViewModels;
using Rennovel.Framework.Business.AppGescom;
using Rennovel.Framework.Business.Command;
using Rennovel.Framework.Business.Controllers;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Entities;
using System.Collections.Generic;

namespace Rennovel.Gescom.RenriBex.ViewModels.Extensions
{
    /// <summary>
    /// Works on the Bank entity exposed by EntityExtension.Entity and on the view model's services.
    /// </summary>
    public class BankViewModelExtension : SingleViewModelExtension<Bank>, IBankExtension
    {
        public override void CreateContextualActions(List<object> actions)
        {
            // The base actions stay first in the list, and the two leasing actions are appended
            // after them.
            base.CreateContextualActions(actions);

            ActionBase actionCreatePartnerLeasing = new ActionBase("Créer un partenaire leasing");
            actionCreatePartnerLeasing.ActionExecute += (sender, e) => CreatePartner();
            // Visibility is recomputed on each update, so only one of the two actions is visible
            // at a time; once a partner is stored, this one hides.
            actionCreatePartnerLeasing.ActionUpdate += (sender, e) => ((ActionBase)sender).Visible = ((Partner)XpoTool.Instance.GetMemberValue(EntityExtension.Entity, "LeasingPartner")) == null;

            ActionBase actionShowPartnerLeasing = new ActionBase("Afficher le partenaire leasing");
            actionShowPartnerLeasing.ActionExecute += (sender, e) => ShowPartner();
            actionShowPartnerLeasing.ActionUpdate += (sender, e) => ((ActionBase)sender).Visible = ((Partner)XpoTool.Instance.GetMemberValue(EntityExtension.Entity, "LeasingPartner")) != null;

            actions.Add(actionCreatePartnerLeasing);
            actions.Add(actionShowPartnerLeasing);
        }

        /// <summary>
        /// The existing-partner check is repeated here, so a second partner is never created even
        /// if the action runs while a partner is already linked.
        /// </summary>
        private void CreatePartner()
        {
            Bank bank = (Bank)EntityExtension.Entity;
            Partner leasingPartner = (Partner)XpoTool.Instance.GetMemberValue(bank, "LeasingPartner");

            if (leasingPartner != null)
            {
                ValidationService.ShowAndLog("Impossible de créer un partenaire de leasing pour cette banque car il existe déjà ! Son code est " + leasingPartner.Code);
            }
            else
            {
                // XPO objects belong to one session, so the bank is fetched by Oid into this unit
                // of work before the new partner refers to it.
                using (PUnitOfWork uow = new PUnitOfWork())
                {
                    // Creation de l'instance partenaire
                    Partner newpartnertemp = new Partner(uow);

                    // Banque associee du partenaire
                    Bank uowBank = uow.GetObjectByKey<Bank>(bank.Oid);
                    XpoTool.Instance.SetMemberValue(newpartnertemp, "LeasingBank", uowBank);

                    // Creation du ViewModel partenaire
                    PartnerViewModel newPartnerViewModel = PartnerViewModel.Create(newpartnertemp);

                    // Complete les champs obligatoires (hors adresse)
                    newpartnertemp.IsCompany = true;
                    // The partner is flagged as a company, so the bank's name goes into LastName
                    // to fill the required name field.
                    newpartnertemp.LastName = uowBank.Name;

                    // Creation/copie adresse par defaut
                    // Le champ Partner est rattache au nouveau partenaire et le champ Bank est force a null
                    if (uowBank.Address != null)
                    {
                        // Suppression de l'adresse par defaut existante
                        if (newpartnertemp.DefaultBillingAddress != null) { uow.Delete(newpartnertemp.DefaultBillingAddress); }

                        // Clone de l'adresse associee
                        newpartnertemp.DefaultBillingAddress = (Address)uowBank.Address.Clone(uow);
                        newpartnertemp.DefaultBillingAddress.Partner = newpartnertemp;
                        newpartnertemp.DefaultBillingAddress.Bank = null;
                    }

                    // Attribution du code
                    if (!AppGescom.Parameters.CompanyParameters.IsCounterCustomerUsed)
                    {
                        // par defaut le meme code + _LEASING
                        newpartnertemp.Code = uowBank.Code + "_LEASING";
                    }

                    // Sauvegarde
                    newPartnerViewModel.Save();

                    // Recuperation de l'instance partenaire
                    Partner newpartner = UnitOfWork.GetObjectByKey<Partner>(newpartnertemp.Oid);
                    // The saved partner is fetched into the view model's own UnitOfWork so it can
                    // be assigned to the bank held there. ViewModel.Save then persists the link,
                    // which also hides the create action.
                    XpoTool.Instance.SetMemberValue(bank, "LeasingPartner", newpartner);

                    // Sauvegarde instance banque
                    ViewModel.Save();
                    // This is shown as information rather than as an error. The user is then asked
                    // whether to open the new partner.
                    ValidationService.ShowAndLog($"Le partenaire {newpartner.Code} lié à la banque {bank.Name} a été correctement créé !", DevExpress.XtraEditors.DXErrorProvider.ErrorType.Information);

                    // Message avec demande afficher le partenaire
                    var result = ViewModel.MessageBoxService.ShowMessage("Souhaitez-vous afficher le partenaire créé ?", "Afficher partenaire leasing", DevExpress.Mvvm.MessageButton.YesNo, DevExpress.Mvvm.MessageIcon.Question);
                    if (result == DevExpress.Mvvm.MessageResult.Yes)
                    {
                        var doc = ViewModel.DocumentManagerService.CreateDocument("PartnerEditView", null, newpartner, this);
                        // The opened document is not destroyed when it is closed.
                        doc.DestroyOnClose = false;
                        doc.Show();
                    }
                }
            }
        }

        /// <summary>
        /// Opens the linked partner in the same edit view as creation does, or reports that no
        /// partner exists.
        /// </summary>
        private void ShowPartner()
        {
            Partner leasingPartner = (Partner)XpoTool.Instance.GetMemberValue(EntityExtension.Entity, "LeasingPartner");
            if (leasingPartner == null)
            {
                ValidationService.ShowAndLog("Impossible d'afficher le partenaire de leasing car celui-ci n'existe pas !");
            }
            else
            {
                var doc = ViewModel.DocumentManagerService.CreateDocument("PartnerEditView", null, leasingPartner, this);
                doc.DestroyOnClose = false;
                doc.Show();
            }
        }
    }
}
