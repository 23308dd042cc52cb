using Rennovel.Framework.API.Views;
using Rennovel.Framework.API.Extensions.Interfaces;
using DevExpress.Utils.MVVM;
using Rennovel.Framework.API.Extensions.Views;
using Rennovel.Framework.API.Extensions.ViewModels.Interfaces;
using Rennovel.Framework.API.Views.Interfaces;
using Rennovel.Gescom.RenriBex.ViewModels.Extensions;


namespace Rennovel.Gescom.RenriBex.Views.Extensions
    {

    /// <summary>
    /// Cette extension permet de personnaliser les vues associées aux rapports.
    /// </summary>
    public class ReportListExtension : ReportListViewExtension<IBaseViewModelExtension>, IReportRepositoryExtension
        {
        public ReportListExtension()
            {
            Init();
            }

        /// <inheritdoc />
        public ReportListExtension(ReportListViewModelExtension vm, MVVMContext context) : base(vm, context)
            {
            Init();
            }

        /// <summary>
        /// Permet d'initialiser les données propres au document.
        /// </summary>
        private void Init()
            {
            #region body

            #endregion
            }
        }
    }
