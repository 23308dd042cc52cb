/*
 * Wraps a document line as a bindable display row. Description, document code, document date,
 * quantity and net total are read from the line and its document. When either is missing, they
 * fall back to empty, null or zero instead of throwing. Tuner name, agreement date, second visit
 * date and type can be edited, and each raises PropertyChanged only when its value really changes.
 * DisplayName and ColumnVisible attributes give each column's caption and a number.
 */
using DevExpress.Xpo;
using Rennovel.Framework.Commons.Attributes;
using Rennovel.Framework.Interfaces.Interfaces.Model;
using System.Runtime.CompilerServices;

namespace Rennovel.Gescom.RenriBex.Classes
{
    public class RopeDocument : System.ComponentModel.INotifyPropertyChanged
	{
		private ILineBase _line;
		private string _type;
		private System.Nullable<System.DateTime> dateFixed;

		private System.Nullable<System.DateTime> dateSecondVisite;

		private string tunerName;

		public RopeDocument(string type, ILineBase line)
		{
			_type = type;
			_line = line;
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		[DisplayName("Date accord"), ColumnVisible(6)]
		public System.Nullable<System.DateTime> DateFixed
		{
			get
			{
				return dateFixed;
			}
			set
			{
				// Compares the nullable values by hand: they count as equal when both are null or
				// both hold the same date. So null set over null returns early, while null to a
				// date, or one date to another, notifies.
				if ((dateFixed.HasValue == value.HasValue && (!dateFixed.HasValue || dateFixed.GetValueOrDefault() == value.GetValueOrDefault())))
				{
					return;
				}
				dateFixed = value;
				NotifyPropertyChanged("DateFixed");
			}
		}

		[DisplayName("Date seconde visite"), ColumnVisible(7)]
		public System.Nullable<System.DateTime> DateSecondVisite
		{
			get
			{
				return dateSecondVisite;
			}
			set
			{
				// Uses the same null-aware check as DateFixed, so only a real change reaches
				// NotifyPropertyChanged.
				if ((dateSecondVisite.HasValue == value.HasValue && (!dateSecondVisite.HasValue || dateSecondVisite.GetValueOrDefault() == value.GetValueOrDefault())))
				{
					return;
				}
				dateSecondVisite = value;
				NotifyPropertyChanged("DateSecondVisite");
			}
		}

		[DisplayName("Description"), ColumnVisible(3)]
		public string Description
		{
			get
			{
				if (Line == null)
				{
					return string.Empty;
				}
				return Line.Description;
			}
		}

		[DisplayName("Code document"), ColumnVisible(1)]
		public string DocumentCode
		{
			get
			{
				// The code column needs both the line and its document; if either is missing it
				// shows an empty string.
				if (Line == null || Line.Document == null)
				{
					return string.Empty;
				}
				return Line.Document.Code;
			}
		}

		[DisplayName("Date document"), ColumnVisible(2)]
		public System.Nullable<System.DateTime> DocumentDate
		{
			get
			{
				if (Line == null || Line.Document == null)
				{
					return null;
				}
				return Line.Document.Date;
			}
		}

		public ILineBase Line
		{
			get
			{
				return _line;
			}
		}

		[DisplayName("Quantité"), ColumnVisible(4)]
		public decimal Quantity
		{
			get
			{
				if (Line == null)
				{
					return 0m;
				}
				return Line.Quantity;
			}
		}

		[DisplayName("Total TTC net remisé"), ColumnVisible(5)]
		public System.Nullable<decimal> TotalTTCNetDiscount
		{
			get
			{
				// Only a line that has a document and also implements ILine supplies a net
				// discounted total. Any other case shows 0 rather than null.
				if (Line != null && Line.Document != null)
				{
					ILine line = Line as ILine;
					if (line != null)
					{
						return line.TotalTTCNetDiscount;
					}
				}
				return new System.Nullable<decimal>(0m);
			}
		}

		[DisplayName("Accordeur"), ColumnVisible(6)]
		public string TunerName
		{
			get
			{
				return tunerName;
			}
			set
			{
				// Compares as ordinal strings with nulls treated as equal, so setting null over
				// null, or the same text again, raises nothing.
				if ((tunerName == value || string.Equals(tunerName, value)))
				{
					return;
				}
				tunerName = value;
				NotifyPropertyChanged("TunerName");
			}
		}

		[DisplayName("Type")]
		public string Type
		{
			get
			{
				return _type;
			}
			set
			{
				if ((object.ReferenceEquals(value, _type) || string.Equals(value, _type)))
				{
					return;
				}
				_type = value;
				NotifyPropertyChanged("Type");
			}
		}

		/// <summary>
		/// CallerMemberName supplies the calling property's name when no argument is given. The
		/// null check lets a row with no subscribers change values without throwing.
		/// </summary>
		public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
