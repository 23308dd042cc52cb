/*
 * Read-only grid list of Tune entities over TuneListReadOnlyViewModel via BaseReadOnlyGridView;
 * the designer constructor also sets Name, the other passes AppPerfPreLoad to the base.
 */
using Rennovel.Framework.View;
using Rennovel.Gescom.RenriBex.Models;
using Rennovel.Gescom.RenriBex.ViewModels.Collections;

namespace Rennovel.Gescom.RenriBex.Views.List
{
    public partial class TuneListView : BaseReadOnlyGridView<TuneListReadOnlyViewModel, Tune>
    {
        /// <summary>
        /// Constructeur vide pour le designer
        /// </summary>
        public TuneListView()
        {
            InitializeComponent();
            Name = nameof(TuneListView);
        }

        public TuneListView(AppPerfPreLoad appPerfPreLoad) : base(appPerfPreLoad)
        {
            InitializeComponent();
        }
    }
}
