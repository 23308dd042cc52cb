/*
 * Stores a piano tuner's name, contact details and active flag, and lists the tuning visits linked
 * to the tuner through the Tuner-Tunes association. Last name and first name are the lookup
 * columns, and CloneCore copies the five scalar fields.
 */
using System.ComponentModel.DataAnnotations;
using DevExpress.Xpo;
using Rennovel.Framework.API.Extensions.Attributes;
using Rennovel.Framework.Commons.Attributes;
using Rennovel.Framework.Models.Entities;

namespace Rennovel.Gescom.RenriBex.Models
{
    [Persistent("Tuners")]
    [UniqueEntityKey("8FD0953D-F54F-4584-8DCA-9D58E32DB793")]
    [ClassDisplayName("Accordeurs")]
    public class Tuner : EntityNotes
    {
        private bool isActive;
        private string phoneNumber;
        private string mail;
        private string lastName;
        private string firstName;

        public Tuner()
        {
        }

        public Tuner(Session session) : base(session)
        {
        }

        [Persistent("FirstName")]
        [DisplayName("Prénom")]
        [ColumnVisible(2, IsForLookupField = true)]
        [Size(50)]
        public string FirstName
        {
            get => firstName;
            set => SetPropertyValue("FirstName", ref firstName, value);
        }

        [Persistent("IsActive")]
        [DisplayName("Est actif ?")]
        [ColumnVisible(5)]
        public bool IsActive
        {
            get => isActive;
            set => SetPropertyValue("IsActive", ref isActive, value);
        }

        /// <summary>
        /// Only the last name is required; it is the first lookup column, and the first name is the
        /// second.
        /// </summary>
        [Persistent("LastName")]
        [DisplayName("Nom")]
        [ColumnVisible(1, IsForLookupField = true)]
        [Size(50)]
        [Required]
        public string LastName
        {
            get => lastName;
            set => SetPropertyValue("LastName", ref lastName, value);
        }

        [Persistent("Mail")]
        [DisplayName("E-mail")]
        [ColumnVisible(3)]
        [Size(50)]
        public string Mail
        {
            get => mail;
            set => SetPropertyValue("Mail", ref mail, value);
        }

        [Persistent("PhoneNumber")]
        [DisplayName("N° de Tél.")]
        [ColumnVisible(4)]
        [Size(20)]
        public string PhoneNumber
        {
            get => phoneNumber;
            set => SetPropertyValue("PhoneNumber", ref phoneNumber, value);
        }

        /// <summary>
        /// Inverse side of Tune.Tuner, joined by the shared Tuner-Tunes name; unlike Piano.Tunes,
        /// it is not marked aggregated.
        /// </summary>
        [Association("Tuner-Tunes")]
        public XPCollection<Tune> Tunes
        {
            get => GetCollection<Tune>("Tunes");
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        protected override void CloneCore(EntityBase newInstance)
        {
            // Only the scalar fields are copied here; the Tunes collection is not touched by this
            // method.
            base.CloneCore(newInstance);
            var e = (Tuner) newInstance;

            e.FirstName = FirstName;
            e.IsActive = IsActive;
            e.LastName = LastName;
            e.Mail = Mail;
            e.PhoneNumber = PhoneNumber;
        }
    }
}
