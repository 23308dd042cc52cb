namespace Rennovel.Gescom.RenriBex.Models.Extensions
{
    using Framework.API.Entities;
    using Framework.API.Extensions.Interfaces;
    using Framework.Commons.XPO;

    /// <summary>
    ///     Représente l'instance de l'extension du document de stock.
    /// </summary>
    public class StockDocumentExtension : EntityExtension, IStockDocumentExtension
    {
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
        }
    }
}
