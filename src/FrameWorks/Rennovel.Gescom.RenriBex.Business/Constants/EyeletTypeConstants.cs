/*
 * French display strings naming the French and German eyelet types.
 */
namespace Rennovel.Gescom.RenriBex.Constants
{
    public class EyeletTypeConstants
    {
        public const string FrenchType = "Français";
        public const string GermanType = "Allemand";
    }
}
