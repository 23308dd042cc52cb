/*
 * Saves company parameter extensions. After the base save, it reads every public property of the
 * ParametersExtensions object by reflection and writes each property name and value as an
 * extension parameter in UnitOfWork, then commits once.
 */
#pragma warning disable
using Rennovel.Framework.API.Extensions.Parameters;
using Rennovel.Framework.API.Extensions.ViewModels;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Models.Entities;
using System;
using System.Reflection;

namespace Rennovel.Gescom.RenriBex.ViewModels.Extensions
{
    #region ParameterViewModelExtension

    /// <inheritdoc/>
    public class ParameterViewModelExtension : ParameterViewModelExtension<CompanyParameter>, IParameterExtension
    {
        /// <summary>
        /// Extension des paramètres de la société.
        /// </summary>
        public ParameterViewModelExtension()
        {
        }

        /// <inheritdoc/>
        /// <summary>
        /// Inscription des paramètres lorsqu'ils sont sauvegardés
        /// </summary>
        public override void SaveParameters()
        {
            base.SaveParameters();

            // GetType returns the runtime type, so properties declared on a derived object are
            // included as well as those of the declared type.
            Type type = Elvirex.ParametersExtensions.GetType();

            PropertyInfo[] properties = type.GetProperties();
            foreach (PropertyInfo property in properties)
            {
                // Null property values are passed on unchanged.
                object value = type.GetProperty(property.Name).GetValue(Elvirex.ParametersExtensions);
                XpoTool.Instance.CreateExtensionParameter(property.Name, value, UnitOfWork, null);
            };

            // There is a single commit after the loop, so all extension parameters are committed
            // together rather than one at a time.
            UnitOfWork.CommitChanges();
        }
    }

    #endregion ParameterViewModelExtension
}
