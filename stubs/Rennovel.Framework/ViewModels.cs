// Stand-in for the ERP (Rennovel.Framework): the view-model base classes over one unit of work per view model,
// with DataAnnotations validation and save, written from the extension's view models.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using DevExpress.Xpo;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Entities;

namespace Rennovel.Framework.Business
{
    public abstract class BaseViewModel
    {
        /// <summary>Set while a view model is made for an entity that is already loaded.</summary>
        public static bool IsForceEntityLoaded { get; set; }
        /// <summary>Messages of the last failed validation.</summary>
        public List<string> ValidationErrors { get; } = new List<string>();
    }

    /// <summary>Edits one entity in its own unit of work: validate, then commit.</summary>
    public abstract class SingleEntityViewModel<TEntity> : BaseViewModel where TEntity : PXPBaseObject
    {
        protected SingleEntityViewModel(TEntity entity)
        {
            Entity = entity;
            EntityLoaded();
        }

        public TEntity Entity { get; protected set; }
        public PUnitOfWork UnitOfWork => (PUnitOfWork)Entity.Session;
        public int PrimaryKey => Entity.Oid;
        public bool IsNew => Entity.Oid <= 0;
        public event EventHandler EntitySaved;

        protected virtual void EntityLoaded() { }

        /// <summary>The DataAnnotations errors of the entity ([Required], [Range] …).</summary>
        public virtual bool Validate()
        {
            ValidationErrors.Clear();
            var results = new List<ValidationResult>();
            Validator.TryValidateObject(Entity, new ValidationContext(Entity), results, true);
            ValidationErrors.AddRange(results.Select(r => r.ErrorMessage));
            return ValidationErrors.Count == 0;
        }

        protected virtual bool SaveCore()
        {
            UnitOfWork.CommitChanges();
            return true;
        }

        public virtual bool Save()
        {
            if (!Validate()) return false;
            if (!SaveCore()) return false;
            EntitySaved?.Invoke(this, EventArgs.Empty);
            return true;
        }
    }
}

namespace Rennovel.Framework.Business.Controllers
{
    public class ItemFamilyViewModel : SingleEntityViewModel<ItemFamily>
    {
        protected ItemFamilyViewModel(ItemFamily entity) : base(entity) { }
        public static ItemFamilyViewModel Create(ItemFamily entity) => new ItemFamilyViewModel(entity);
    }
}
