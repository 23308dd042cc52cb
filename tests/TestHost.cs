using System.Reflection;
using System.Collections.Generic;
using DevExpress.Mvvm;
using DevExpress.Xpo;
using Rennovel.Framework.Business;
using DevExpress.Xpo.DB;
using Rennovel.Framework.Getway;
using Rennovel.Framework.View;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rennovel.Gescom.RenriBex.Tests
{
    /// <summary>Starts the ERP stand-in with the extension, as the example start does, on a fresh store.</summary>
    internal static class TestHost
    {
        public static Assembly Extension => typeof(Elvirex).Assembly;

        public static MainView Start(bool freshStore = true)
        {
            if (freshStore) XpoDefault.DataLayer = new SimpleDataLayer(new InMemoryDataStore());
            return ExtensionHost.Start(Extension);
        }

        /// <summary>Starts on a fresh store with the messages recorded (questions get <paramref name="answer"/>) and no windows.</summary>
        public static Messages StartWithMessages(MessageResult answer)
        {
            Start().Dispose();
            var messages = new Messages { Answer = answer };
            FrameworkServices.MessageBoxService = messages;
            FrameworkServices.ValidationService = messages;
            FrameworkServices.DocumentManagerService = new DocumentManagerService { CreateViews = false };
            return messages;
        }
    }

    /// <summary>Messages shown, and the answer to questions.</summary>
    internal class Messages : IMessageBoxService, IValidationService
    {
        public readonly List<string> Shown = new List<string>();
        public MessageResult Answer;
        public MessageResult ShowMessage(string text, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult) { Shown.Add(text); return Answer; }
        public void ShowAndLog(string message) => Shown.Add(message);
    }
}
