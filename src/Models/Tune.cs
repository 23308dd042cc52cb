/*
 * Records one tuning visit: the piano it concerns, the tuner who made it, the visit date and a
 * rich-text comment with a plain-text copy. It also offers a display string that combines the
 * tuner's name and the date. Piano and Tuner each have a key property that returns -1 when unset
 * and must be at least 1, so a visit passes validation only once both are chosen.
 */
using System;
using System.ComponentModel.DataAnnotations;
using DevExpress.Xpo;
using Rennovel.Framework.API.Extensions.Attributes;
using Rennovel.Framework.Commons.Attributes;
using Rennovel.Framework.Models.Entities;

namespace Rennovel.Gescom.RenriBex.Models
{
    [Persistent("Tunes")]
    [UniqueEntityKey("7DA65B8F-0780-4BA0-A3E6-C6CFB75EE988")]
    [ClassDisplayName("Accords")]
    public class Tune : EntityNotes
    {
        private DateTime? _date;
        private string comment;
        private string _commentClear;

        private Piano piano;
        private Tuner tuner;

        public Tune()
        {
        }

        public Tune(Session session) : base(session)
        {
        }

        [Persistent("Comment")]
        [DisplayName("Commentaire")]
        [Size(SizeAttribute.Unlimited)]
        [RtfField("CommentClear")]
        public string Comment
        {
            get => comment;
            set => SetPropertyValue("Comment", ref comment, value);
        }

        [Persistent("CommentClear")]
        [DisplayName("Commentaire sans RTF")]
        [Size(SizeAttribute.Unlimited)]
        [ColumnVisible(3)]
        public string CommentClear
        {
            get => _commentClear;
            set => SetPropertyValue("CommentClear", ref _commentClear, value);
        }

        [Persistent("DateVisit")]
        [DisplayName("Date de la visite")]
        [ColumnVisible(1)]
        public DateTime? DateVisit
        {
            get => _date;
            set => SetPropertyValue("DateVisit", ref _date, value);
        }

        [Association("Piano-Tunes")]
        [DisplayName("Piano")]
        public Piano Piano
        {
            get => piano;
            set
            {
                SetPropertyValue("Piano", ref piano, value);
                // Change notices for PianoOid are raised only for edits, not while XPO loads or
                // saves the object; Tuner below follows the same rule.
                if (IsSaving || IsLoading) return;
                OnChanged("PianoOid");
            }
        }

        [NonPersistent]
        [Range(1, Int32.MaxValue, ErrorMessage = "Veulliez sélectionner un piano")]
        public int PianoOid
        {
            // -1 marks a missing piano and fails the Range check, whose message asks for a piano
            // to be selected.
            get => Piano?.Oid ?? -1;
            set => Piano = Session.GetObjectByKey<Piano>(value);
        }

        [Association("Tuner-Tunes")]
        [DisplayName("Accordeur")]
        public Tuner Tuner
        {
            get => tuner;
            set
            {
                SetPropertyValue("Tuner", ref tuner, value);
                if (IsSaving || IsLoading) return;
                OnChanged("TunerOid");
            }
        }

        [NonPersistent]
        [Range(1, Int32.MaxValue, ErrorMessage = "Veulliez sélectionner un accordeur")]
        public int TunerOid
        {
            get => Tuner?.Oid ?? -1;
            set => Tuner = Session.GetObjectByKey<Tuner>(value);
        }

        /// <summary>
        /// Day and month are not padded, but the minute is forced to two digits, so hour 14 and
        /// minute 5 show as 14:05. With no tuner or no date, the null parts print as empty text and
        /// only the fixed words remain.
        /// </summary>
        [NonPersistent]
        [DisplayName("Accordeur et date")]
        public string TunerNameAndDateVisit => $"{Tuner?.FirstName} {Tuner?.LastName} le {DateVisit?.Day}/{DateVisit?.Month}/{DateVisit?.Year} à {DateVisit?.Hour}:{DateVisit?.Minute:00}";

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
    }
}
