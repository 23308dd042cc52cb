/*
 * Edits one tuner record and exposes the tunes assigned to it as a detail collection keyed by the
 * tuner's primary key. A tuner that is new when loaded is marked active. AddTune opens a
 * "TuneEditView" document with this tuner as its parameter, and Refresh reloads the tune list.
 */
using DevExpress.Data.Filtering;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpo;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.Command;
using Rennovel.Framework.Business.Controllers;
using Rennovel.Framework.Business.Controllers.Helper;
using Rennovel.Framework.Business.Controllers.Singles;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Commons.CustomEventArgs;
using Rennovel.Framework.Commons.Delegates;
using Rennovel.Framework.Interfaces;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Classes;
using Rennovel.Gescom.RenriBex.Models;
using Rennovel.Gescom.RenriBex.Models.NewEntities;
using Rennovel.Gescom.RenriBex.ViewModels.Collections;
using Rennovel.Gescom.RenriBex.ViewModels.Extensions;
using Rennovel.Gescom.RenriBex.ViewModels.Generic;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Windows.Forms;

namespace Rennovel.Gescom.RenriBex.ViewModels.Singles
{
    /// <summary>
    /// Description récapitulative de TunerViewModel.
    /// </summary>
    public class TunerViewModel : SingleEntityViewModel<Rennovel.Gescom.RenriBex.Models.Tuner>
    {
        /// <summary>
        /// Starts a new Tuner in its own PUnitOfWork; Create builds the POCO proxy through
        /// ViewModelSource instead.
        /// </summary>
        protected TunerViewModel() :
           base(new Rennovel.Gescom.RenriBex.Models.Tuner(new PUnitOfWork()))
        {
        }

        protected TunerViewModel(Rennovel.Gescom.RenriBex.Models.Tuner tuner)
            : base(tuner)
        {
        }

        public Rennovel.Gescom.RenriBex.ViewModels.Collections.TuneCollectionViewModel TuneDetails
        {
            get
            {
                // Tunes whose Tuner.Oid matches this tuner's primary key, in the same unit of
                // work; IsByOid is reset to false on every read.
                var vm = GetDetailsCollectionViewModel<TunerViewModel, Tune, TuneCollectionViewModel>(x => x.TuneDetails, x => x.Tuner.Oid, this.PrimaryKey, this.UnitOfWork);
                vm.IsByOid = false;
                return vm;
            }
        }

        public static TunerViewModel Create(Rennovel.Gescom.RenriBex.Models.Tuner tuner)
        {
            return ViewModelSource.Create<TunerViewModel>(() => new TunerViewModel(tuner));
        }

        protected override void EntityLoaded()
        {
            base.EntityLoaded();
            // Only new tuners default to active; existing tuners keep their stored IsActive value.
            if (IsNew())
            {
                Entity.IsActive = true;
            }
        }

        protected override string GetTitleForNewEntity()
        {
            return "Nouvel accordeur";
        }

        protected override string GetTitle()
        {
            return "Accordeur - " + this.Entity.LastName;
        }

        public void AddTune() 
        {
            IDocument document = DevExpress.Mvvm.DocumentManagerServiceExtensions.CreateDocument(this.DocumentManagerService, "TuneEditView", this.Entity, this);
            // A fresh GUID-based id, with dashes turned into underscores, lets several tune
            // editors be open at once; DestroyOnClose false keeps the document after it is closed.
            document.Id = "_" + System.Guid.NewGuid().ToString().Replace('-','_');
            document.DestroyOnClose = false;
            document.Show();
            ITitle itag = document.Content as ITitle;
            if (itag != null)
            {
                // Copies the document's title into the content view model when that content
                // implements ITitle.
                itag.Title = document.Title.ToString();
            }
        }

        public void Refresh()
        {
            this.TuneDetails.Refresh();
        }
    }
}
