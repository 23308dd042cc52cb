/*
 * Leasing list tabs numbered from 1: All, then one tab per leasing status.
 */
namespace Rennovel.Gescom.RenriBex.Enums
{
	internal enum ELeasingListTab
	{
		All = 1,
		InTheStudy,
		InAnalysis,
		Accepted,
		Denied
	}
}
