/*
 * Read-only grid list of Tuner entities over TunerListReadOnlyViewModel via BaseReadOnlyGridView;
 * the designer constructor also sets Name, the other passes AppPerfPreLoad to the base.
 */
using Rennovel.Framework.View;
using Rennovel.Gescom.RenriBex.Models;
using Rennovel.Gescom.RenriBex.ViewModels.Collections;

namespace Rennovel.Gescom.RenriBex.Views.List
{
    public partial class TunerListView : BaseReadOnlyGridView<TunerListReadOnlyViewModel, Tuner>
    {
        /// <summary>
        /// Constructeur vide pour le designer
        /// </summary>
        public TunerListView()
        {
            InitializeComponent();
            Name = nameof(TunerListView);
        }

        public TunerListView(AppPerfPreLoad appPerfPreLoad) : base(appPerfPreLoad)
        {
            InitializeComponent();
        }
    }
}
