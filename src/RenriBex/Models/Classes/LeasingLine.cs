/*
 * An in-memory leasing line that links a leasing to a contract and to its sales invoices. Its
 * setters raise change notifications, and it converts to and from the persisted LeasingLineXpo.
 * The contract is resolved through the Leasing's XPO session, so Leasing must be set before
 * ContractOid. ConvertFromXpo follows that order.
 */
using DevExpress.Xpo;
using Rennovel.Framework.Commons.Attributes;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces.Interfaces.Model;
using Rennovel.Framework.Models.Classes;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Interfaces;
using Rennovel.Gescom.RenriBex.Models.NewEntities;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace Rennovel.Gescom.RenriBex.Models.Classes
{
    public class LeasingLine : BasePocoObject, INotifyPropertyChanged, ILeasingLine
    {
        public LeasingLine()
        {
            this.Oid = 0;
        }

        public LeasingLine(LeasingLineXpo lineXpo)
        {
            this.ConvertFromXpo(lineXpo);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;

        Contract _contract;
        [NotEditableEndUser]
        public Contract Contract
        {
            get
            {
                return _contract;
            }
            set
            {
                // Assigning the same contract again raises no events. A real change notifies both
                // Contract and the derived ContractOid.
                if (_contract == value)
                    return;

                NotifyPropertyChanging("Contract");
                _contract = value;
                NotifyPropertyChanged("Contract");
                NotifyPropertyChanged("ContractOid");
            }
        }

        public int ContractOid
        {
            get
            {
                // With no contract set, -1 is returned instead of throwing.
                if (Contract == null)
                    return -1;

                return Contract.Oid;
            }
            set
            {
                // The key is looked up in the Leasing's session, so Leasing must already be
                // non-null. A key with no matching object leaves Contract null, which then reads
                // back as -1.
                this.Contract = Leasing.Session.GetObjectByKey<Contract>(value);
            }
        }

        Leasing _leasing;
        public Leasing Leasing
        {
            get { return _leasing; }
            set
            {
                if (_leasing == value)
                    return;

                NotifyPropertyChanging("Leasing");
                _leasing = value;
                NotifyPropertyChanged("Leasing");
            }
        }

        int _oid;
        public int Oid
        {
            get { return _oid; }
            set
            {
                if (_oid == value)
                    return;

                NotifyPropertyChanging("Oid");
                _oid = value;
                NotifyPropertyChanged("Oid");
            }
        }

        XPCollection<SalesDocument> _salesInvoices;
        public XPCollection<SalesDocument> SalesInvoices
        {
            get { return _salesInvoices; }
            set
            {
                if (_salesInvoices == value)
                    return;

                NotifyPropertyChanging("SalesInvoices");
                _salesInvoices = value;
                NotifyPropertyChanged("SalesInvoices");
            }
        }

        public void ConvertFromXpo(LeasingLineXpo lineXpo)
        {
            // Leasing is copied first because the ContractOid setter needs its session.
            this.Leasing = lineXpo.Leasing;
            this.ContractOid = lineXpo.ContractOid;
            this.Oid = lineXpo.Oid;
            this.SalesInvoices = lineXpo.SalesInvoices;
        }

        public LeasingLineXpo ConvertToXpo(Session session)
        {
            // Only the leasing, the contract key and the Oid are copied into the new XPO object;
            // SalesInvoices is not.
            LeasingLineXpo lineXpo = new LeasingLineXpo(session)
            {
                Leasing = this.Leasing,
                ContractOid = this.ContractOid,
                Oid = this.Oid
            };

            return lineXpo;
        }

        /// <summary>
        /// When called with no argument, CallerMemberName supplies the calling member's name. The
        /// setters here pass their property names explicitly.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void NotifyPropertyChanging([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }
    }
}
