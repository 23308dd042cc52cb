/*
 * Adds rope-specific rules to an article view model. When the article's family code is "Cordes",
 * saving requires a rope note and, for a "Français" eyelet, an eyelet dimension from 20 to 65 mm.
 * Otherwise the rope fields are reset before the base save runs. The same dimension rule is also
 * registered as a per-property validation, so the editor can flag it before saving.
 */
using DevExpress.Mvvm;
using DevExpress.XtraEditors.DXErrorProvider;
using Rennovel.Framework.API.Extensions.ViewModels;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.IDs;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Models.Extensions;
using Rennovel.Gescom.RenriBex.ViewModels.Collections;
using System;

namespace Rennovel.Gescom.RenriBex.ViewModels.Extensions
{
    public class ItemViewModelExtension : SingleViewModelExtension<Item>, Framework.API.Extensions.Interfaces.IItemExtension
    {
        #region Variables

        #endregion

        #region Constructor

        public ItemViewModelExtension()
        {
            // Check dimension of rope eyelet
            if (EntityExtension != null && EntityExtension.Entity != null)
            {
                EntityExtension.Entity.AddValidationPropertyDelegate(ValidateDimension);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Casts EntityExtension to ItemExtension on each access, so any other extension type makes
        /// the cast throw InvalidCastException.
        /// </summary>
        private ItemExtension Rope
        {
            get { return (ItemExtension)EntityExtension; }
        }

        #endregion

        #region Methods

        public override bool SaveCore()
        {
            var item = (Item)EntityExtension.Entity;

            //Vérifie si c'est une corde
            if (item.Family != null && item.Family.Code == "Cordes")
            {
                //Vérifie si les champs spécifiquement obligatoires aux cordes sont renseignés :
                if (string.IsNullOrEmpty(((ItemExtension)EntityExtension).RopeNote))
                {
                    MessageBoxServiceExtensions.ShowMessage(ViewModel.MessageBoxService, "Vous devez renseigner la note de la corde !", "Erreur sauvegarde", MessageButton.OK, MessageIcon.Error);
                    // Returning false stops the save before base.SaveCore runs, so nothing is
                    // persisted.
                    return false;
                }
                
                // Both bounds are inclusive: 20 and 65 pass, while 19 or 66 are rejected.
                if ((Rope.EyeletType == "Français") &&
                    (Rope.EyeletDimension < 20 || Rope.EyeletDimension > 65))
                {
                    MessageBoxServiceExtensions.ShowMessage(ViewModel.MessageBoxService,
                        "Lorsque le type d'oeillet est français, la dimension doit être comprise entre 20 et 65 mm",
                        "Erreur sauvegarde", MessageButton.OK, MessageIcon.Error);

                    return false;
                }
            }
            else
            {
                //Vide les champs des cordes si l'article n'est pas une corde
                Rope.CopperEyelet = 0;
                Rope.CopperDiameter = 0;
                Rope.EyeletDimension = 0;
                Rope.TotalLength = 0;
                Rope.CopperLength = 0;
                Rope.Core = 0;
                Rope.EyeletType = String.Empty;
            }

            return base.SaveCore();
        }

        void ValidateDimension(object sender, string propertyName, ErrorInfo info)
        {
            var item = sender as Item;

            // Applies only to rope articles, and only when the property being validated is
            // EyeletDimension as resolved through XpoTool's full property name; any other sender
            // or property leaves info unchanged.
            if (item != null && item.Family != null && item.Family.Code == "Cordes" &&
                propertyName == XpoTool.Instance.GetFullPropertyName("EyeletDimension"))
            {
                if ((Rope.EyeletType == "Français") &&
                     (Rope.EyeletDimension < 20 || Rope.EyeletDimension > 65))
                {
                    info.ErrorText = "Lorsque le type d'oeillet est français, la dimension doit être comprise entre 20 et 65 mm";
                    info.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                }
            }
        }
        #endregion
    }
}
