/*
 * Measurement situation, tense or not tense, numbered 1 and 2 with French descriptions.
 */
using System.ComponentModel;

namespace Rennovel.Gescom.RenriBex.Enums
{
    public enum EMeasurementSituation
    {
        [Description("Tendue")]
        Tense = 1,
        [Description("Non tendue")]
        NotTense = 2,
    }
}
