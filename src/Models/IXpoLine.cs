namespace Rennovel.Gescom.RenriBex.Models
{
    /// <summary>
    ///     Noms d'extension des membres ajoutés aux lignes de documents : le piano et l'accord de la ligne.
    /// </summary>
    public interface IXpoLine
    {
        Piano Piano { get; set; }

        int PianoOid { get; set; }

        Tune Tune { get; set; }

        int TuneOid { get; set; }
    }
}
