/*
 * Shape for lines tied to a leasing, exposing their contract, contract oid and leasing, all
 * settable.
 */
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Models.NewEntities;

namespace Rennovel.Gescom.RenriBex.Interfaces
{
	public interface ILeasingLine
	{
		Contract Contract { get; set; }

		int ContractOid { get; set; }

		Leasing Leasing { get; set; }
	}
}
