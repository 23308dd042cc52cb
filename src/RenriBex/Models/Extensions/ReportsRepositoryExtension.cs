namespace Rennovel.Gescom.RenriBex.Models.Extensions
{
    using DevExpress.Xpo;
    using Framework.API.Entities;
    using Framework.API.Extensions.Interfaces;
    using Framework.Business.Enums;
    using Framework.Business.XPO;
    using Framework.Commons.XPO;
    using Framework.Models.Entities;
    using Enums;

    /// <summary>
    ///     Représente l'instance de l'extension du référentiel des rapports.
    /// </summary>
    internal class ReportsRepositoryExtension : EntityExtension, IReportRepositoryExtension
    {
        #region  Propriétés - Membres

        public const string EnumExtensionName = "ReportTypeElvirex";
        #endregion  Propriétés - Membres

        /// <summary>
        ///     Clone les données de l'extension.
        /// </summary>
        /// <param name="instanceSource">Instance source.</param>
        /// <param name="instanceTarget">Instance cible.</param>
        public override void Clone(in PXPBaseObject instanceSource, PXPBaseObject instanceTarget)
        {
        }

        /// <summary>
        ///     Crée les propriétés spécifique de l'extension.
        /// </summary>
        public override void SetupNewProperties()
        {
            XpoTool.Instance.CreateProperty(EModelTables.RPR, EnumExtensionName, typeof(EReportTypeExtension), false,
                new System.Attribute [] { new PersistentAttribute(EnumExtensionName) });
        }
    }
}
