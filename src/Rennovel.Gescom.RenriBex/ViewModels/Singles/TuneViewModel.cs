using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.Controllers.Helper;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Gescom.RenriBex.Models;

namespace Rennovel.Gescom.RenriBex.ViewModels.Singles
{
    /// <summary>
    /// ViewModel pour Tune.
    /// </summary>
    public class TuneViewModel : SingleEntityViewModel<Tune>
    {   
        /// <summary>
        /// Initializes a new instance of the <see cref="TuneViewModel"/> class.
        /// </summary>
        protected TuneViewModel()
                : base(new Tune(new PUnitOfWork()))
            {
            }

        /// <summary>
        /// Initializes a new instance of the <see cref="TuneViewModel" /> class.
        /// </summary>
        /// <param name="tune">L'objet Tune</param>
        protected TuneViewModel(Tune tune)
            : base(tune)
        {
        }

        /// <summary>
        /// Crée une instance de la classe <see cref="TuneViewModel"/>.
        /// </summary>
        /// <param name="tune">L'objet Tune</param>
        /// <returns>TuneViewModel</returns>
        public static TuneViewModel Create(Tune tune)
        {
            return ViewModelSource.Create(() => new TuneViewModel(tune));
        }

        /// <summary>
        /// Ajoute un nouveau piano.
        /// </summary>
        public void AddNewPiano()
        {
            IDocument document = GeneralViewModelHelper.AddNewXpoObject<Piano>(this.DocumentManagerService, this);

            PianoViewModel pianoViewModel = document.Content as PianoViewModel;

            if (pianoViewModel != null)
            {
                pianoViewModel.EntitySaved += (sender, e) => { this.Entity.PianoOid = pianoViewModel.Entity.Oid; };
            }
        }

        /// <summary>
        /// Ajoute un nouvel accordeur.
        /// </summary>
        public void AddNewTuner()
        {
            IDocument document = GeneralViewModelHelper.AddNewXpoObject<Tuner>(this.DocumentManagerService, this);

            TunerViewModel tunerViewModel = document.Content as TunerViewModel;

            if (tunerViewModel != null)
            {
                tunerViewModel.EntitySaved += (sender, e) => { this.Entity.TunerOid = tunerViewModel.Entity.Oid; };
            }
        }

        /// <summary>
        /// Edite un piano.
        /// </summary>
        public void EditPiano()
        {
            GeneralViewModelHelper.EditXpoObject<Piano>(this.Entity.PianoOid, this.DocumentManagerService, this);
        }

        /// <summary>
        /// Edite un accordeur.
        /// </summary>
        public void EditTuner()
        {
            GeneralViewModelHelper.EditXpoObject<Tuner>(this.Entity.TunerOid, this.DocumentManagerService, this);
        }

        /// <summary>
        /// Retourne le titre du ViewModel en fonction de ses paramètres.
        /// </summary>
        /// <returns>Titre.</returns>
        protected override string GetTitle() => $"Accord - {PrimaryKey}";

        /// <summary>
        /// Retourne le titre de la fiche pour une nouvelle entité.
        /// </summary>
        /// <returns>Le titre de la fiche.</returns>
        protected override string GetTitleForNewEntity()
        {
            return "Nouvel accord";
        }

        /// <summary>
        /// Appelé lorsque Parameter change.
        /// </summary>
        /// <param name="parameter">Le paramètre qui a changé.</param>
        protected override void OnParameterChanged(object parameter)
        {
            base.OnParameterChanged(parameter);

            if(parameter != null)
            { 
                if(parameter.GetType() == typeof(Piano))
                { 
                    this.Entity.PianoOid = ((Piano)parameter).Oid;
                }
                else if (parameter.GetType() == typeof(Tuner))
                {
                    this.Entity.TunerOid = ((Tuner)parameter).Oid;
                }
            }
        }
    }
}
