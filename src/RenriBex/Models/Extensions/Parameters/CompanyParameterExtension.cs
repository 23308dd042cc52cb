/*
 * Holds the two counter settings, leasing and piano, that the extension adds to company
 * parameters. It raises PropertyChanged only when a value actually changes, and Clone copies both
 * counters.
 */
using DevExpress.Xpo;
using Rennovel.Framework.API.Extensions.Interfaces.Parameters;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace Rennovel.Gescom.RenriBex.Models.Extensions.Parameters
{
    public class CompanyParameterExtension : ICompanyParameterExtension
    {
        public event PropertyChangedEventHandler PropertyChanged;

        string _counterLeasing;
        public string CounterLeasing
        {
            get
            {
                return _counterLeasing;
            }
            set
            {
                // The comparison is by string value, so assigning an equal string raises no event.
                if (value != _counterLeasing)
                {
                    _counterLeasing = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public const string PianoCounterName = "PianoCounter";

        string _pianoCounter;
        public string CounterPiano
        {
            get
            {
                return _pianoCounter;
            }
            set
            {
                if (value != _pianoCounter)
                {
                    _pianoCounter = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The copy gets both counter values, but PropertyChanged subscribers are not carried over.
        /// </summary>
        public object Clone()
        {
            CompanyParameterExtension extension = new CompanyParameterExtension();
            extension.CounterPiano = this.CounterPiano;
            extension.CounterLeasing = this.CounterLeasing;
            return extension;
        }


        /// <summary>
        /// Called with no argument from a setter, CallerMemberName supplies that property's name,
        /// for example "CounterLeasing".
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
