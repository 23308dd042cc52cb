/*
 * Read-only grid list of Piano entities over PianoListReadOnlyViewModel via BaseReadOnlyGridView;
 * the designer constructor also sets Name, the other passes AppPerfPreLoad to the base.
 */
using Rennovel.Framework.View;
using Rennovel.Gescom.RenriBex.Models;
using Rennovel.Gescom.RenriBex.ViewModels.Collections;

namespace Rennovel.Gescom.RenriBex.Views.List
{
    public partial class PianoListView : BaseReadOnlyGridView<PianoListReadOnlyViewModel, Piano>
    {
        /// <summary>
        /// Constructeur vide pour le designer
        /// </summary>
        public PianoListView()
        {
            InitializeComponent();
            Name = nameof(PianoListView);
        }

        public PianoListView(AppPerfPreLoad appPerfPreLoad) : base(appPerfPreLoad)
        {
            InitializeComponent();
        }
    }
}
