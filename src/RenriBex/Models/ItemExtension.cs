/*
 * Adds rope, copper and eyelet attributes to items. Each is stored as a dynamic member on the
 * entity and accessed by name through XpoTool. A missing value reads as zero, an empty string or
 * the enum default. A setter writes only when the value differs and then raises PropertyChanged
 * with the member name. CopperEyelet, CopperLength and TotalLength are coupled: changing either
 * part recomputes the total, and a total under 500 is replaced by one derived from the eyelet.
 * SetupNewProperties registers all columns on the ITM table with their ranges, and it must run
 * before any accessor or Clone is used.
 */
namespace Rennovel.Gescom.RenriBex.Models.Extensions
{
    using Enums;
    using Framework.API.Entities;
    using Framework.API.Extensions.Interfaces;
    using Framework.Business.Enums;
    using Framework.Business.XPO;
    using Framework.Commons.Attributes;
    using Framework.Commons.XPO;
    using Framework.Models.Entities;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    public class ItemExtension : EntityExtension, IItemExtension, INotifyPropertyChanged
    {
        #region  INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called with explicit member-name constants by the setters below; the name passed is the
        /// column name.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion  INotifyPropertyChanged

        #region  Propriétés - Champs

        /// <summary>
        /// Shared by the accessors, Clone and SetupNewProperties, so each property reads and writes
        /// the same member it registered.
        /// </summary>
        internal const string COPPER_DIAMETER_NAME = "CopperDiameter";
        internal const string COPPER_EYELET_NAME = "CopperEyelet";
        internal const string COPPER_LENGTH_NAME = "CopperLength";
        internal const string CORE_NAME = "Core";
        internal const string EYELET_DIMENSION_NAME = "EyeletDimension";
        internal const string EYELET_TYPE_NAME = "EyeletType";
        internal const string MEASUREMENT_SITUATION_NAME = "MeasurementSituation";
        /// <summary>
        /// Has no typed accessor here; it is registered in SetupNewProperties and cleared on copies
        /// in Clone.
        /// </summary>
        internal const string OCCASION_CONTRACT_LINE = "OccasionContractLine";
        internal const string ROPE_NOTE_NAME = "RopeNote";
        internal const string SPINNING_NAME = "Spinning";
        internal const string TOTAL_LENGTH_NAME = "TotalLength";

        #endregion  Propriétés - Champs

        /// <summary>
        ///     Diamètre du cuivre.
        /// </summary>
        public decimal CopperDiameter
        {
            get
            {
                // The stored value must be a boxed decimal or null; a null reads as 0, and a boxed
                // value of another type makes the cast throw.
                return (decimal?)XpoTool.Instance.GetMemberValue(this.Entity, COPPER_DIAMETER_NAME) ?? decimal.Zero;
            }
            set
            {
                if (value != this.CopperDiameter)
                {
                    XpoTool.Instance.SetMemberValue(this.Entity, COPPER_DIAMETER_NAME, value);
                    this.NotifyPropertyChanged(COPPER_DIAMETER_NAME);
                }
            }
        }

        /// <summary>
        ///     Oeillet du cuivre.
        /// </summary>
        public int CopperEyelet
        {
            get
            {
                return (int?)XpoTool.Instance.GetMemberValue(this.Entity, COPPER_EYELET_NAME) ?? 0;
            }
            set
            {
                if (value != this.CopperEyelet)
                {
                    XpoTool.Instance.SetMemberValue(this.Entity, COPPER_EYELET_NAME, value);
                    // The total is recomputed before the eyelet's own notification is raised. For
                    // example, eyelet 50 with copper length 600 gives a total of 650.
                    this.UpdateTotalLength();
                    this.NotifyPropertyChanged(COPPER_EYELET_NAME);
                }
            }
        }

        /// <summary>
        /// Set only during the under-500 branch of TotalLength, so the CopperLength write made
        /// there does not call UpdateTotalLength again.
        /// </summary>
        private bool _isUpdatingLength;

        /// <summary>
        ///     Longueur du cuivre.
        /// </summary>
        public int CopperLength
        {
            get
            {
                return (int?)XpoTool.Instance.GetMemberValue(this.Entity, COPPER_LENGTH_NAME) ?? 0;
            }
            set
            {
                if (value != this.CopperLength)
                {
                    XpoTool.Instance.SetMemberValue(this.Entity, COPPER_LENGTH_NAME, value);

                    // During TotalLength's own adjustment this skips the recomputation, which
                    // would otherwise re-enter the TotalLength setter while it is still running.
                    if (!this._isUpdatingLength)
                    {
                        this.UpdateTotalLength();
                    }
                    this.NotifyPropertyChanged(COPPER_LENGTH_NAME);
                }
            }
        }

        /// <summary>
        ///     Noyau.
        /// </summary>
        public decimal Core
        {
            get
            {
                // Same rule as the other decimal getters: a null reads as zero.
                return (decimal?)XpoTool.Instance.GetMemberValue(this.Entity, CORE_NAME) ?? decimal.Zero;
            }
            set
            {
                if (value != this.Core)
                {
                    XpoTool.Instance.SetMemberValue(this.Entity, CORE_NAME, value);
                    this.NotifyPropertyChanged(CORE_NAME);
                }
            }
        }

        /// <summary>
        ///     Dimensions de l'oeillet.
        /// </summary>
        public decimal EyeletDimension
        {
            get
            {
                return (decimal?)XpoTool.Instance.GetMemberValue(this.Entity, EYELET_DIMENSION_NAME) ?? decimal.Zero;
            }
            set
            {
                if (value != this.EyeletDimension)
                {
                    XpoTool.Instance.SetMemberValue(this.Entity, EYELET_DIMENSION_NAME, value);
                    this.NotifyPropertyChanged(EYELET_DIMENSION_NAME);
                }
            }
        }

        /// <summary>
        ///     Type d'oeillet.
        /// </summary>
        public string EyeletType
        {
            get
            {
                return (string)XpoTool.Instance.GetMemberValue(this.Entity, EYELET_TYPE_NAME) ?? string.Empty;
            }
            set
            {
                // Only the type write and its notification depend on a change; the dimension
                // update below runs on every assignment.
                if (value != this.EyeletType)
                {
                    XpoTool.Instance.SetMemberValue(this.Entity, EYELET_TYPE_NAME, value);
                    this.NotifyPropertyChanged(EYELET_TYPE_NAME);
                }

                // Mise à jour de la dimension de l'oeillet
                if (value == "Allemand")
                {
                    this.EyeletDimension = decimal.Zero;
                }
                else if (value == "Français")
                {
                    this.EyeletDimension = 20;
                }
            }
        }

        /// <summary>
        ///     Situation de la mesure.
        /// </summary>
        public EMeasurementSituation MeasurementSituation
        {
            get
            {
                // A null reads as the enum's default value, so an unset item and an explicit
                // default read the same.
                return (EMeasurementSituation?)XpoTool.Instance.GetMemberValue(this.Entity, MEASUREMENT_SITUATION_NAME) ?? default(EMeasurementSituation);
            }
            set
            {
                if (value != this.MeasurementSituation)
                {
                    XpoTool.Instance.SetMemberValue(this.Entity, MEASUREMENT_SITUATION_NAME, value);
                    this.NotifyPropertyChanged(MEASUREMENT_SITUATION_NAME);
                }
            }
        }

        /// <summary>
        ///     Note de la corde
        /// </summary>
        public string RopeNote
        {
            get
            {
                return (string)XpoTool.Instance.GetMemberValue(this.Entity, ROPE_NOTE_NAME) ?? string.Empty;
            }
            set
            {
                if (value != this.RopeNote)
                {
                    XpoTool.Instance.SetMemberValue(this.Entity, ROPE_NOTE_NAME, value);
                    this.NotifyPropertyChanged(ROPE_NOTE_NAME);
                }
            }
        }

        /// <summary>
        ///     Filage.
        /// </summary>
        public ESpinning Spinning
        {
            get
            {
                // Same null rule as MeasurementSituation.
                return (ESpinning?)XpoTool.Instance.GetMemberValue(this.Entity, SPINNING_NAME) ?? default(ESpinning);
            }
            set
            {
                if (value != this.Spinning)
                {
                    XpoTool.Instance.SetMemberValue(this.Entity, SPINNING_NAME, value);
                    this.NotifyPropertyChanged(SPINNING_NAME);
                }
            }
        }

        /// <summary>
        ///     Longueur total.
        /// </summary>
        public int TotalLength
        {
            get
            {
                return (int?)XpoTool.Instance.GetMemberValue(this.Entity, TOTAL_LENGTH_NAME) ?? 0;
            }
            set
            {
                if (value != this.TotalLength)
                {
                    // A total under 500 is not stored as given. Copper length becomes 500 minus
                    // the eyelet, floored at 400, and the total becomes copper plus eyelet. Eyelet
                    // 30 gives copper 470 and total 500; eyelet 150 gives copper 400 and total
                    // 550.
                    if (value < 500)
                    {
                        this._isUpdatingLength = true;
                        
                        var copperLength = 500 - this.CopperEyelet;
                        if (copperLength < 400)
                        {
                            copperLength = 400;
                        }
                        
                        // Passes through the CopperLength setter, which raises its notification;
                        // the flag keeps that setter from recomputing the total.
                        this.CopperLength = copperLength;
                        // Writes the member directly instead of through this setter, so the
                        // adjustment does not run a second time.
                        XpoTool.Instance.SetMemberValue(this.Entity, TOTAL_LENGTH_NAME, copperLength + this.CopperEyelet);

                        this._isUpdatingLength = false;
                    }
                    else
                    {
                        // A total of 500 or more is stored as given, and CopperLength and
                        // CopperEyelet stay unchanged.
                        XpoTool.Instance.SetMemberValue(this.Entity, TOTAL_LENGTH_NAME, value);
                    }

                    this.NotifyPropertyChanged(TOTAL_LENGTH_NAME);
                }
            }
        }

        #region  Méthodes

        /// <summary>
        ///     Clone les données de l'extension.
        /// </summary>
        /// <param name="instanceSource">Instance source.</param>
        /// <param name="instanceTarget">Instance cible.</param>
        public override void Clone(in PXPBaseObject instanceSource, PXPBaseObject instanceTarget)
        {
            // Copies raw stored values without going through the setters. The copy therefore gets
            // no TotalLength or EyeletDimension recomputation and raises no notifications, and the
            // copy order does not matter.
            XpoTool.Instance.SetMemberValue(instanceTarget, ROPE_NOTE_NAME, XpoTool.Instance.GetMemberValue(instanceSource, ROPE_NOTE_NAME));
            XpoTool.Instance.SetMemberValue(instanceTarget, COPPER_LENGTH_NAME, XpoTool.Instance.GetMemberValue(instanceSource, COPPER_LENGTH_NAME));
            XpoTool.Instance.SetMemberValue(instanceTarget, COPPER_EYELET_NAME, XpoTool.Instance.GetMemberValue(instanceSource, COPPER_EYELET_NAME));
            XpoTool.Instance.SetMemberValue(instanceTarget, TOTAL_LENGTH_NAME, XpoTool.Instance.GetMemberValue(instanceSource, TOTAL_LENGTH_NAME));
            XpoTool.Instance.SetMemberValue(instanceTarget, CORE_NAME, XpoTool.Instance.GetMemberValue(instanceSource, CORE_NAME));
            XpoTool.Instance.SetMemberValue(instanceTarget, COPPER_DIAMETER_NAME, XpoTool.Instance.GetMemberValue(instanceSource, COPPER_DIAMETER_NAME));
            XpoTool.Instance.SetMemberValue(instanceTarget, EYELET_TYPE_NAME, XpoTool.Instance.GetMemberValue(instanceSource, EYELET_TYPE_NAME));
            XpoTool.Instance.SetMemberValue(instanceTarget, EYELET_DIMENSION_NAME, XpoTool.Instance.GetMemberValue(instanceSource, EYELET_DIMENSION_NAME));
            XpoTool.Instance.SetMemberValue(instanceTarget, SPINNING_NAME, XpoTool.Instance.GetMemberValue(instanceSource, SPINNING_NAME));
            XpoTool.Instance.SetMemberValue(instanceTarget, MEASUREMENT_SITUATION_NAME, XpoTool.Instance.GetMemberValue(instanceSource, MEASUREMENT_SITUATION_NAME));
            // The contract line reference is not carried over; every copy starts without one.
            XpoTool.Instance.SetMemberValue(instanceTarget, OCCASION_CONTRACT_LINE, null);
        }

        /// <summary>
        ///     Crée les propriétés spécifique de l'extension.
        /// </summary>
        public override void SetupNewProperties()
        {
            // Propriétés - Crée
            XpoTool.Instance.CreateProperty(EModelTables.ITM, ROPE_NOTE_NAME, typeof(string), false,
                new System.Attribute[]
                {
                    new DevExpress.Xpo.SizeAttribute(10),
                    new DevExpress.Xpo.PersistentAttribute(ROPE_NOTE_NAME)
                });

            // Eyelet range 30–350. In the under-500 branch of TotalLength this puts copper length
            // between 400 (eyelet 100 or more) and 470 (eyelet 30).
            XpoTool.Instance.CreateProperty(EModelTables.ITM, COPPER_EYELET_NAME, typeof(int), false,
                new System.Attribute[]
                {
                    new MinMaxAttribute(30, 350),
                    new DevExpress.Xpo.PersistentAttribute(COPPER_EYELET_NAME)
                });

            // Its lower bound of 400 matches the floor used when TotalLength adjusts copper
            // length.
            XpoTool.Instance.CreateProperty(EModelTables.ITM, COPPER_LENGTH_NAME, typeof(int), false,
                new System.Attribute[]
                {
                    new MinMaxAttribute(400, 2400),
                    new DevExpress.Xpo.PersistentAttribute(COPPER_LENGTH_NAME)
                });

            // Its lower bound of 500 matches the threshold in the TotalLength setter.
            XpoTool.Instance.CreateProperty(EModelTables.ITM, TOTAL_LENGTH_NAME, typeof(int), false,
                new System.Attribute[]
                {
                    new MinMaxAttribute(500, 2500),
                    new DevExpress.Xpo.PersistentAttribute(TOTAL_LENGTH_NAME)
                });

            // Core is a decimal column with range 0.5–2.5; the bounds are passed as doubles.
            XpoTool.Instance.CreateProperty(EModelTables.ITM, CORE_NAME, typeof(decimal), false,
                new System.Attribute[]
                {
                    new MinMaxAttribute(0.5, 2.5),
                    new DevExpress.Xpo.PersistentAttribute(CORE_NAME)
                });

            XpoTool.Instance.CreateProperty(EModelTables.ITM, COPPER_DIAMETER_NAME, typeof(decimal), false,
                new System.Attribute[]
                {
                    new MinMaxAttribute(0.6, 7),
                    new DevExpress.Xpo.PersistentAttribute(COPPER_DIAMETER_NAME)
                });

            XpoTool.Instance.CreateProperty(EModelTables.ITM, EYELET_TYPE_NAME, typeof(string), false,
                new System.Attribute[]
                {
                    new DevExpress.Xpo.PersistentAttribute(EYELET_TYPE_NAME)
                });

            // The range 0–9999 covers the 0 and 20 that EyeletType assigns. This column is also
            // marked for import/export and gets a display caption.
            XpoTool.Instance.CreateProperty(EModelTables.ITM, EYELET_DIMENSION_NAME, typeof(decimal), false,
                new System.Attribute[]
                {
                    new MinMaxAttribute(0, 9999),
                    new DevExpress.Xpo.PersistentAttribute(EYELET_DIMENSION_NAME),
                    new IncludeImportExportAttribute(),
                    new DevExpress.Xpo.DisplayNameAttribute("Dimensions de l'oeillet")
                });

            // Stored as the ESpinning enum type; a null reads as the default value.
            XpoTool.Instance.CreateProperty(EModelTables.ITM, SPINNING_NAME, typeof(ESpinning), false,
                new System.Attribute[]
                {
                    new DevExpress.Xpo.PersistentAttribute(SPINNING_NAME)
                });
            XpoTool.Instance.CreateProperty(EModelTables.ITM, MEASUREMENT_SITUATION_NAME, typeof(EMeasurementSituation), false,
                new System.Attribute[]
                {
                    new DevExpress.Xpo.PersistentAttribute(MEASUREMENT_SITUATION_NAME)
                });
            // Holds a reference to a ContractLineXpo, which Clone resets to null on copies.
            XpoTool.Instance.CreateProperty(EModelTables.ITM, OCCASION_CONTRACT_LINE, typeof(ContractLineXpo), false,
                new System.Attribute[]
                {
                    new DevExpress.Xpo.PersistentAttribute(OCCASION_CONTRACT_LINE)
                });
        }

        /// <summary>
        ///     Donne la longueur total.
        /// </summary>
        private void UpdateTotalLength()
        {
            // Goes through the TotalLength setter: a sum under 500 triggers the adjustment above,
            // and a sum equal to the stored total changes nothing.
            this.TotalLength = this.CopperEyelet + this.CopperLength;
        }

        #endregion  Methodes
    }
}
