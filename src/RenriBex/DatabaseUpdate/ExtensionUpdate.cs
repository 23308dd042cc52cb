/*
 * Implements the extension's database-update interface with a single shown member,
 * CoreMinimalVersion, which is fixed at 68.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using Rennovel.Framework.API.Extensions.Interfaces.Parameters;
using Rennovel.Framework.Business.AppGescom;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.Logs;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Entities;
using System;
using System.Windows.Forms;

namespace Rennovel.Gescom.RenriBex.DatabaseUpdate
{
    public class ExtensionUpdate : MarshalByRefObject, IApiUpdateExtension
    {
        public int CoreMinimalVersion => 68;
    }
}
