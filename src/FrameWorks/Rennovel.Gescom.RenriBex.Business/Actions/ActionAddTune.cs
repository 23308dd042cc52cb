/*
 * Opens a TuneEditView document for the stored piano when the action runs, using the injected
 * document manager and parent view model. It then copies the shown document's title into its
 * content if that content implements ITitle.
 */
using DevExpress.Mvvm;
using Rennovel.Framework.Business.Command;
using Rennovel.Framework.Interfaces;
using Rennovel.Gescom.RenriBex.Models;
using System;

namespace Rennovel.Gescom.RenriBex.Actions
{
	public class ActionAddTune : ActionBase
	{
		private IDocumentManagerService managerService;

		private Piano piano;

		private object viewModel;

		public ActionAddTune(IDocumentManagerService managerService, Piano piano, object viewModel)
		{
			this.piano = piano;
			this.managerService = managerService;
			this.viewModel = viewModel;
		}

		protected override void OnExecute()
		{
			IDocument document = managerService.CreateDocument("TuneEditView", piano, this.viewModel);
			// A leading underscore plus a new GUID with dashes turned into underscores gives each
			// run its own id.
			document.Id = "_" + Guid.NewGuid().ToString().Replace('-', '_');
			document.DestroyOnClose = false;
			document.Show();
			ITitle content = document.Content as ITitle;
			if (content != null)
			{
				content.Title = document.Title.ToString();
			}
		}
	}
}
