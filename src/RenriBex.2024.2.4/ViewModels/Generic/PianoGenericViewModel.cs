/*
 * Creates and shows a TuneEditView document for a piano through the DevExpress document manager,
 * then copies the document's title onto its content when that content supports a title.
 */
using System;
using DevExpress.Mvvm;
using Rennovel.Framework.Interfaces;

namespace Rennovel.Gescom.RenriBex.ViewModels.Generic {
    public class PianoGenericViewModel {
        public static void AddTune(IDocumentManagerService managerService, Rennovel.Gescom.RenriBex.Models.Piano piano, object viewModel) {
            IDocument doc = managerService.CreateDocument("TuneEditView", piano, viewModel);
            // Dashes in the Guid become underscores, so the id is an underscore followed by hex
            // digits and underscores.
            doc.Id = "_" + System.Guid.NewGuid().ToString().Replace('-', '_');
            doc.DestroyOnClose = false;
            doc.Show();
            // This runs after Show, and content that does not implement ITitle is left untouched.
            if (doc.Content is ITitle content)
                content.Title = doc.Title.ToString();
        }
    }
}
