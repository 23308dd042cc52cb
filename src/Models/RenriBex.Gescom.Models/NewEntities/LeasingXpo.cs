/*
 * Models a leasing sent to a bank: its code, reference, status, send and decision dates, chosen
 * print report, attached blobs and contract lines. Lines and Blobs are aggregated collections
 * paired with the references on LeasingLineXpo and LeasingBlob. LinesPoco is a non-persistent list
 * of LeasingLine wrappers built lazily from Lines on its first read outside saving and loading,
 * and ForceLinesPocoRefresh rebuilds it after Lines changes. Bank, Report and their Oid properties
 * let the UI bind integer keys that map back to objects through the session.
 */
using DevExpress.Xpo;
using Rennovel.Framework.API.Entities;
using Rennovel.Framework.API.Extensions.Attributes;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.Attributes;
using Rennovel.Framework.Commons.Binding;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces.Interfaces.Model;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Enums;
using Rennovel.Gescom.RenriBex.Models.Classes;
using System;

namespace Rennovel.Gescom.RenriBex.Models.NewEntities
{
    [UniqueEntityKey("64FBBA1B-CE20-4E0C-A7C9-ECAAB2A49980")]
    [PersistentAttribute("Leasings")]
    [ClassDisplayName("Leasing")]

    public class Leasing : EntityNotes, IEntityExtension, ISupportSmartRefresh
    {
        #region Private Fields
        private Bank _bank;
        private string _code;
        private DateTime? _dateAcceptedOrDenied;
        private DateTime? _dateSent;
        private string _defaultReportIdentifier;
        /// <summary>
        /// Cache of wrappers over Lines; null until LinesPoco is first read outside saving or
        /// loading.
        /// </summary>
        private InterfaceList<LeasingLine> _linesPoco;
        private string _reference;
        private ReportRepository _report;
        private Rennovel.Gescom.RenriBex.Enums.ELeasingStatus _status;
        /// <summary>
        /// Set once GenerateLinesPoco has run, so a leasing with no lines is not regenerated on
        /// every read even though the list stays empty.
        /// </summary>
        private bool _hasLinesBeenGenerated = false;
        #endregion

        #region Ctor

        public Leasing(Session session) : base(session)
        {
        }

        #endregion

        #region Public Properties

        [Association("Bank-Leasings"), PersistentAttribute("Bank"), DisplayName("Banque")]
        public Bank Bank
        {
            get
            {
                return _bank;
            }
            set
            {
                SetPropertyValue(nameof(Bank), ref _bank, value);
            }
        }
        /// <summary>
        /// Returns -1 when no bank is chosen, which fails the Range check starting at 1 and yields
        /// the bank selection message; setting a key resolves the Bank through the session.
        /// </summary>
        [NonPersistent]
        [System.ComponentModel.DataAnnotations.Range(1, int.MaxValue, ErrorMessage = "Veulliez sélectionner une banque !")]
        public virtual int BankOid
        {
            get
            {
                if (Bank == null) { return -1; }
                return Bank.Oid;
            }
            set
            {
                Bank = Session.GetObjectByKey<Bank>(value);
            }
        }
        [Association("Leasing-Blobs")]
        [Aggregated]
        public XPCollection<LeasingBlob> Blobs
        {
            get
            {
                return GetCollection<LeasingBlob>(nameof(Blobs));
            }
        }
        /// <summary>
        /// Unique index: two leasings cannot share the same code in the database.
        /// </summary>
        [Size(30)]
        [PersistentAttribute("Code")]
        [DisplayName("Code")]
        [ColumnVisible(1)]
        [Indexed(Unique = true)]
        public string Code
        {
            get
            {
                return _code;
            }
            set
            {
                SetPropertyValue(nameof(Code), ref _code, value);
            }
        }
        [PersistentAttribute("DateAcceptedOrDenied")]
        [DisplayName("Date de refus ou d'acceptation")]
        public DateTime? DateAcceptedOrDenied
        {
            get
            {
                return _dateAcceptedOrDenied;
            }
            set
            {
                SetPropertyValue(nameof(DateAcceptedOrDenied), ref _dateAcceptedOrDenied, value);
            }
        }
        [PersistentAttribute("DateSent")]
        [DisplayName("Date d'envoi")]
        public DateTime? DateSent
        {
            get
            {
                return _dateSent;
            }
            set
            {
                SetPropertyValue(nameof(DateSent), ref _dateSent, value);
            }
        }
        [PersistentAttribute("DefaultReportIdentifier")]
        [Size(20)]
        public string DefaultReportIdentifier
        {
            get
            {
                return _defaultReportIdentifier;
            }
            set
            {
                SetPropertyValue(nameof(DefaultReportIdentifier), ref _defaultReportIdentifier, value);
            }

        }
        [NonPersistent]
        public PXPBaseObject Entity
        {
            get
            {
                return this;
            }
            set
            {
            }
        }
        /// <summary>
        /// Aggregated, so lines are saved and deleted along with the leasing; LinesPoco does not
        /// follow changes here until ForceLinesPocoRefresh runs.
        /// </summary>
        [Association("Leasing-Lines")]
        [Aggregated]
        public XPCollection<LeasingLineXpo> Lines
        {
            get
            {
                return GetCollection<LeasingLineXpo>("Lines");
            }
        }
        [NonPersistent]
        public InterfaceList<LeasingLine> LinesPoco
        {
            get
            {
                // Creation and generation are skipped while XPO is saving or loading the object,
                // and the getter then returns whatever _linesPoco holds, possibly null.
                if (!IsSaving && !IsLoading)
                {
                    if (_linesPoco == null)
                    {
                        _linesPoco = new InterfaceList<LeasingLine>();
                        _linesPoco.RaiseListChangedEvents = true;
                    }
                    // Example: a leasing with three lines gives three wrappers on first read; with
                    // zero lines the flag still becomes true, so later reads return the empty list
                    // without walking Lines again.
                    if (_linesPoco.Count == 0 && !_hasLinesBeenGenerated)
                    {
                        GenerateLinesPoco();
                    }
                }
                return _linesPoco;
            }
            set
            {
                // Reference comparison: assigning the same list instance raises no change.
                if (value != _linesPoco)
                {
                    SetPropertyValue(nameof(LinesPoco), ref _linesPoco, value);
                }
            }
        }
        [PersistentAttribute("Reference")]
        [DisplayName("Référence")]
        [ColumnVisible(3)]
        [Size(100)]

        public string Reference
        {
            get
            {
                return _reference;
            }
            set
            {
                SetPropertyValue(nameof(Reference), ref _reference, value);
            }
        }
        /// <summary>
        /// Not stored: only DefaultReportIdentifier survives a reload, so Report is empty on a
        /// freshly loaded leasing until something sets it.
        /// </summary>
        [NonPersistent]
        public ReportRepository Report
        {
            get
            {
                return _report;
            }
            set
            {
                SetPropertyValue(nameof(Report), ref _report, value);
                // ReportOid is derived from Report, so its change is raised here for bindings on
                // the key.
                OnChanged(nameof(ReportOid));
                if (!IsSaving && !IsLoading)
                {
                    // Setting Report to null leaves the previous DefaultReportIdentifier in place.
                    if (Report != null)
                    {
                        DefaultReportIdentifier = Report.Identifier;
                    }
                }
            }
        }
        /// <summary>
        /// Same -1 convention as BankOid; the Range check rejects an unset report.
        /// </summary>
        [NonPersistent]
        [System.ComponentModel.DataAnnotations.Range(1, int.MaxValue, ErrorMessage = "Veulliez sélectionner un modèle d'impression !")]
        public virtual int ReportOid
        {
            get
            {
                if (Report == null) { return -1; }
                return Report.Oid;
            }
            set
            {
                Report = Session.GetObjectByKey<ReportRepository>(value);
            }
        }
        [PersistentAttribute("Status")]
        [DisplayName("Statut")]
        [ColumnVisible(2)]
        public Rennovel.Gescom.RenriBex.Enums.ELeasingStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                SetPropertyValue(nameof(Status), ref _status, value);
            }
        }
        #endregion

        /// <summary>
        /// Adds a Leasings collection on Bank under the "Bank-Leasings" association, giving
        /// Leasing.Bank its collection end.
        /// </summary>
        public void SetupNewProperties()
        {
            _ = XpoTool.Instance.CreateProperty(typeof(Bank), "Leasings", typeof(XPCollection<Leasing>), true, new Association("Bank-Leasings"));
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        public void Clone(in PXPBaseObject instanceSource, PXPBaseObject instanceTarget)
        {


        }

        /// <summary>
        /// Reading LinesPoco with the flag reset creates the list when missing and may fill it
        /// once; Clear then empties it so GenerateLinesPoco leaves a single fresh copy of Lines.
        /// </summary>
        public void ForceLinesPocoRefresh()
        {
            _hasLinesBeenGenerated = false;
            LinesPoco.Clear();
            GenerateLinesPoco();
        }

        /// <summary>
        /// Writes to _linesPoco directly, so the list must already exist, as the LinesPoco getter
        /// and ForceLinesPocoRefresh ensure before calling.
        /// </summary>
        private void GenerateLinesPoco()
        {
            foreach (LeasingLineXpo line in Lines)
            {
                LeasingLine linePoco = new LeasingLine(line);
                _linesPoco.Add(linePoco);
            }
            _hasLinesBeenGenerated = true;
        }
    }
}
