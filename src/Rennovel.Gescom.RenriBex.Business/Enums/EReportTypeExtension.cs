/*
 * Internal report type with one value, leasing sold or taken, equal to 1.
 */
namespace Rennovel.Gescom.RenriBex.Enums
{
	internal enum EReportTypeExtension
	{
		LeasingSoldOrTaken = 1
	}
}
