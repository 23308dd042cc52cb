/*
 * Declares an empty Parameters class with no members or behavior.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using Rennovel.Framework.Business.Parameters;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Gescom.RenriBex.Models.Extensions;

namespace Rennovel.Gescom.RenriBex
{
    public class Parameters
    {

    }
}
