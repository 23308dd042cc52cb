/*
 * Leasing statuses numbered 1 to 4, each carrying a French Description attribute for display.
 */
using System.ComponentModel;

namespace Rennovel.Gescom.RenriBex.Enums
{
	public enum ELeasingStatus
	{
		[Description("A l'étude")]
		InTheStudy = 1,
		[Description("En cours d'analyse")]
		InAnalysis = 2,
		[Description("Acceptée")]
		Accepted = 3,
		[Description("Refusée")]
		Denied = 4
	}
}
