/*
 * Presents rope measurements and settings that live as extra persistent members on an XPO entity,
 * read and written by name through XpoTool. SetupNewProperties registers those members on the ROPE
 * table with their types and MinMax ranges, and each property reads and writes that same member
 * name. Every setter writes only when the value differs from the stored one and then raises
 * PropertyChanged. The three lengths are linked: changing the copper eyelet or copper length
 * recomputes the total, and a total under 500 is pushed back up by raising the copper length.
 * Clone copies the stored values as they are, so it skips these links.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DevExpress.Xpo;
using Rennovel.Framework.API.Entities;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.Business.Enums;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.Attributes;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Gescom.RenriBex.Enums;

namespace Rennovel.Gescom.RenriBex.Models.Extensions
{
    public class Rope : EntityExtension, IItemExtension, INotifyPropertyChanged
    {
        public Rope()
        {
            

        }

        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Each constant is used as the XPO member name, as the PropertyChanged name and in
        /// SetupNewProperties, so it must keep matching its property's name for bindings to react.
        /// </summary>
        public const string copperDiameterName = "CopperDiameter";
        public const string copperEyeletName = "CopperEyelet";
        public const string copperLengthName = "CopperLength";
        public const string coreName = "Core";
        public const string eyeletDimensionName = "EyeletDimension";
        public const string eyeletTypeName = "EyeletType";
        public const string measurementSituationName = "MeasurementSituation";
        public const string ropeNoteName = "RopeNote";
        public const string spinningName = "Spinning";
        public const string totalLengthName = "TotalLength";
        /// <summary>
        /// Set only while the TotalLength setter writes CopperLength, so that write does not call
        /// UpdateTotalLength and re-enter TotalLength.
        /// </summary>
        private bool _isUpdatingLength = false;

        

        public decimal CopperDiameter
        {
            get
            {
                // A member with no value yields null and reads as 0; otherwise the cast unboxes,
                // so the stored object must be a decimal.
                object? value = XpoTool.Instance.GetMemberValue(Entity, copperDiameterName);
                if (value == null)
                    return 0;
                else
                    return (decimal)value;
            }
            set
            {
                // Comparing with the current getter value means assigning an equal value neither
                // writes nor raises the event.
                if (value != CopperDiameter)
                {
                    XpoTool.Instance.SetMemberValue(Entity, copperDiameterName, value);

                    NotifyPropertyChanged(copperDiameterName);

                }
            }
        }

        public int CopperEyelet
        {
            get
            {
                object? value = XpoTool.Instance.GetMemberValue(Entity, copperEyeletName);
                if (value == null)
                    return 0;
                else
                    return (int)value;
            }
            set
            {
                if (value != CopperEyelet)
                {
                    XpoTool.Instance.SetMemberValue(Entity, copperEyeletName, value);
                    // Recomputes the total before the event, so TotalLength's own change is raised
                    // ahead of CopperEyelet's.
                    UpdateTotalLength();
                    NotifyPropertyChanged(copperEyeletName);
                }
            }
        }

        public int CopperLength
        {
            get
            {
                object? value = XpoTool.Instance.GetMemberValue(Entity, copperLengthName);
                if (value == null)
                    return 0;
                else
                    return (int)value;
            }
            set
            {
                if (value != CopperLength)
                {
                    XpoTool.Instance.SetMemberValue(Entity, copperLengthName, value);
                    // The flag is only true when TotalLength is lifting a too-short total, which
                    // then stores the total itself.
                    if (!_isUpdatingLength)
                    {
                        UpdateTotalLength();
                    }                    
                    NotifyPropertyChanged(copperLengthName);
                }
            }
        }
        
        public decimal Core
        {
            get
            {
                object? value = XpoTool.Instance.GetMemberValue(Entity, coreName);
                if (value == null)
                    return 0;
                else
                    return (decimal)value;
            }
            set
            {
                if (value != Core)
                {
                    XpoTool.Instance.SetMemberValue(Entity, coreName, value);
                    NotifyPropertyChanged(coreName);
                }
            }
        }
        
        public decimal EyeletDimension
        {
            get
            {
                object? value = XpoTool.Instance.GetMemberValue(Entity, eyeletDimensionName);
                if (value == null)
                    return 0;
                else
                    return (decimal)value;
            }
            set
            {
                if (value != EyeletDimension)
                {
                    XpoTool.Instance.SetMemberValue(Entity, eyeletDimensionName, value);
                    NotifyPropertyChanged(eyeletDimensionName);
                }
            }
        }
        
        public string EyeletType
        {
            get
            {
                object? value = XpoTool.Instance.GetMemberValue(Entity, eyeletTypeName);
                if (value == null)
                    return string.Empty;
                else
                    return (string)value;
            }
            set
            {
                // The member write and its event happen only on a change, but the dimension rule
                // below runs on every assignment, even when the type is unchanged.
                if (value != EyeletType)
                {
                    XpoTool.Instance.SetMemberValue(Entity, eyeletTypeName, value);                    
                    NotifyPropertyChanged(eyeletTypeName);
                }
                // "Allemand" sets the dimension to 0 and "Français" to 20; any other value,
                // including an empty one, leaves EyeletDimension as it is. Each assignment goes
                // through that setter, so it raises an event only if the dimension really changes.
                if (value == "Allemand")
                    EyeletDimension = 0;
                else if (value == "Français")
                    EyeletDimension = 20;
            }
        }

        public EMeasurementSituation MeasurementSituation
        {
            get
            {
                object? value = XpoTool.Instance.GetMemberValue(Entity, measurementSituationName);
                // Null reads as the enum's zero value, which is also what an unset member shows.
                if (value == null)
                    return 0;
                else
                    return (EMeasurementSituation)value;
            }
            set
            {
                if (value != MeasurementSituation)
                {
                    XpoTool.Instance.SetMemberValue(Entity, measurementSituationName, value);
                    NotifyPropertyChanged(measurementSituationName);
                }
            }
        }

        public string RopeNote
        {
            get
            {
                object? value = XpoTool.Instance.GetMemberValue(Entity, ropeNoteName);
                if (value == null)
                    return string.Empty;
                else
                    return (string)value;
            }
            set
            {
                if (value != RopeNote)
                {
                    XpoTool.Instance.SetMemberValue(Entity, ropeNoteName, value);
                    NotifyPropertyChanged(ropeNoteName);
                }
            }
        }

        public ESpinning Spinning
        {
            get
            {
                object? value = XpoTool.Instance.GetMemberValue(Entity, spinningName);
                if (value == null)
                    return 0;
                else
                    return (ESpinning)value;
            }
            set
            {
                if (value != Spinning)
                {
                    XpoTool.Instance.SetMemberValue(Entity, spinningName, value);
                    NotifyPropertyChanged(spinningName);
                }
            }
        }

        public int TotalLength
        {
            get
            {
                object? value = XpoTool.Instance.GetMemberValue(Entity, totalLengthName);
                if (value == null)
                    return 0;
                else
                    return (int)value;
            }
            set
            {
                // The comparison uses the requested value, not the value that will be stored, so
                // asking for 430 again when 500 is stored runs the minimum logic once more.
                if (value != TotalLength)
                {
                    // Contrainte métier : une longueur totale inférieure à 500 est ramenée au minimum autorisé
                    if (value < 500)
                    {
                        // The copper length is raised instead of storing the requested total, so
                        // that eyelet plus copper still add up to the stored total. Example:
                        // eyelet 30 and requested 430 give copper 470 and total 500. With eyelet
                        // 150 and requested 300, 350 is raised to the floor of 400, so the total
                        // becomes 550, above 500.
                        _isUpdatingLength = true;
                        int newCopperLength = 500 - CopperEyelet;
                        if(newCopperLength < 400)
                        {
                            // 400 is the lower bound registered for CopperLength in
                            // SetupNewProperties, as 500 is for TotalLength.
                            newCopperLength = 400;
                        }
                        // Goes through the CopperLength setter, so that change is stored and its
                        // event raised before the TotalLength event below.
                        CopperLength = newCopperLength;
                        // Writes the member directly instead of through this setter, which would
                        // compare and clamp again.
                        XpoTool.Instance.SetMemberValue(Entity, totalLengthName, newCopperLength + CopperEyelet);
                        _isUpdatingLength = false;                        
                    }
                    else
                    {
                        XpoTool.Instance.SetMemberValue(Entity, totalLengthName, value);
                    }
                    NotifyPropertyChanged(totalLengthName);
                }
            }
        }


        /// <summary>
        /// Copies the ten stored members one by one from source to target through XpoTool, not
        /// through the properties, so no total is recomputed, no minimum is applied and no event is
        /// raised. For the same reason the order of the copies has no effect.
        /// </summary>
        public override void Clone(in PXPBaseObject instanceSource, PXPBaseObject instanceTarget)
        {
            
            XpoTool.Instance.SetMemberValue(instanceTarget, ropeNoteName, XpoTool.Instance.GetMemberValue(instanceSource, ropeNoteName));
            XpoTool.Instance.SetMemberValue(instanceTarget, copperLengthName, XpoTool.Instance.GetMemberValue(instanceSource, copperLengthName));
            XpoTool.Instance.SetMemberValue(instanceTarget, copperEyeletName, XpoTool.Instance.GetMemberValue(instanceSource, copperEyeletName));
            XpoTool.Instance.SetMemberValue(instanceTarget, totalLengthName, XpoTool.Instance.GetMemberValue(instanceSource, totalLengthName));
            XpoTool.Instance.SetMemberValue(instanceTarget, coreName, XpoTool.Instance.GetMemberValue(instanceSource, coreName));
            XpoTool.Instance.SetMemberValue(instanceTarget, copperDiameterName, XpoTool.Instance.GetMemberValue(instanceSource, copperDiameterName));
            XpoTool.Instance.SetMemberValue(instanceTarget, eyeletTypeName, XpoTool.Instance.GetMemberValue(instanceSource, eyeletTypeName));
            XpoTool.Instance.SetMemberValue(instanceTarget, eyeletDimensionName, XpoTool.Instance.GetMemberValue(instanceSource, eyeletDimensionName));
            XpoTool.Instance.SetMemberValue(instanceTarget, spinningName, XpoTool.Instance.GetMemberValue(instanceSource, spinningName));
            XpoTool.Instance.SetMemberValue(instanceTarget, measurementSituationName, XpoTool.Instance.GetMemberValue(instanceSource, measurementSituationName));
           
        }

        /// <summary>
        /// Every caller in this class passes the member-name constant explicitly, so
        /// CallerMemberName only matters for callers that omit it. No event is raised when nothing
        /// is subscribed.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string? propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Declares the ten members this class reads and writes. The registered types must match
        /// the casts in the getters, since unboxing fails on any other type. The ranges here, such
        /// as 30–350 for the eyelet, 400–2400 for copper and 500–2500 for the total, are attributes
        /// only and are not checked by the setters above.
        /// </summary>
        public override void SetupNewProperties()
        {
            // RopeNote is limited to a size of 10.
            XpoTool.Instance.CreateProperty(EModelTables.ROPE, ropeNoteName, typeof(string), false, new SizeAttribute(10), new PersistentAttribute(ropeNoteName));
            XpoTool.Instance.CreateProperty(EModelTables.ROPE, copperEyeletName, typeof(int), false, new MinMaxAttribute(30, 350), new PersistentAttribute(copperEyeletName));
            XpoTool.Instance.CreateProperty(EModelTables.ROPE, copperLengthName, typeof(int), false, new MinMaxAttribute(400, 2400), new PersistentAttribute(copperLengthName));
            XpoTool.Instance.CreateProperty(EModelTables.ROPE, totalLengthName, typeof(int), false, new MinMaxAttribute(500, 2500), new PersistentAttribute(totalLengthName));
            XpoTool.Instance.CreateProperty(EModelTables.ROPE, coreName, typeof(decimal), false, new MinMaxAttribute(0.5, 2.5), new PersistentAttribute(coreName));
            XpoTool.Instance.CreateProperty(EModelTables.ROPE, copperDiameterName, typeof(decimal), false, new MinMaxAttribute(0.6, 7), new PersistentAttribute(copperDiameterName));
            XpoTool.Instance.CreateProperty(EModelTables.ROPE, eyeletTypeName, typeof(string), false, new PersistentAttribute(eyeletTypeName));
            // Only EyeletDimension also gets the import/export attribute and a display name.
            XpoTool.Instance.CreateProperty(EModelTables.ROPE, eyeletDimensionName, typeof(decimal), false, new MinMaxAttribute(0, 9999), new PersistentAttribute(eyeletDimensionName), new IncludeImportExportAttribute(), new DevExpress.Xpo.DisplayNameAttribute("Dimensions de l'oeillet"));
            XpoTool.Instance.CreateProperty(EModelTables.ROPE, spinningName, typeof(ESpinning), false, new PersistentAttribute(spinningName));
            XpoTool.Instance.CreateProperty(EModelTables.ROPE, measurementSituationName, typeof(EMeasurementSituation), false, new PersistentAttribute(measurementSituationName));
        }

        /// <summary>
        /// Both parts are read from storage, and the sum goes through the TotalLength setter so the
        /// 500 minimum applies. Example: eyelet 30 and copper 400 give 430, which the setter turns
        /// into copper 470 and total 500.
        /// </summary>
        private void UpdateTotalLength()
        {
            TotalLength = CopperEyelet + CopperLength;
        }
    }
}
