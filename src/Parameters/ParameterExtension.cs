/*
 * Bundles a blob, a company and a user parameter extension into one object and raises their change
 * notifications as its own. Each setter unhooks the relay handler from the old instance before
 * hooking it to the new one, so a replaced extension no longer forwards events here. A relayed
 * event keeps the inner property name and has this object as sender. Clone makes a new copy of the
 * company extension but shares the blob and user instances with the original.
 */
namespace Rennovel.Gescom.RenriBex.Models.Extensions
{
    using Framework.API.Extensions.Interfaces.Parameters;
    using Framework.Commons.XPO.Parameters;
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using Rennovel.Gescom.RenriBex.Models.Extensions.Parameters;

    public class ParameterExtension : IParameterExtension, INotifyPropertyChanged, ICloneable
    {
        #region Implementation - ICloneable

        /// <summary>
        /// Requires the company extension to be the concrete CompanyParameterExtension, because
        /// CompanyParameter casts it with as. The initializer goes through the setters, so the
        /// clone also subscribes to the shared blob and user instances, and both objects relay
        /// their events.
        /// </summary>
        public object Clone()
        {
            return new ParameterExtension
            {
                UserParameterExtension = UserParameterExtension,
                CompanyParameterExtension = (CompanyParameterExtension)CompanyParameter.Clone(),
                BlobParameterExtension = BlobParameterExtension
            };
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Only the company extension gets an instance, assigned through its setter so the relay is
        /// hooked. Blob and user are set on the fields directly, which raises no notification.
        /// </summary>
        public ParameterExtension()
        {
            _blobParameterExtension = null;
            CompanyParameterExtension = new CompanyParameterExtension();
            _userParameterExtension = null;
        }
        #endregion

        #region Propriétés - Membres

        private IBlobParameterExtension _blobParameterExtension;
        private ICompanyParameterExtension _companyParameterExtension;
        private IUserParameterExtension _userParameterExtension;

        #endregion

        #region Propriétés

        public IBlobParameterExtension BlobParameterExtension
        {
            get => _blobParameterExtension;

            set
            {
                // Interface-typed operands compare by reference, so assigning the same instance
                // again skips rewiring and notification.
                if (_blobParameterExtension == value)
                {
                    return;
                }

                // Unhooks the old instance first; otherwise it would keep relaying its changes
                // after being replaced.
                if (_blobParameterExtension != null)
                {
                    _blobParameterExtension.PropertyChanged -= Parameter_PropertyChanged;
                }
                _blobParameterExtension = value;
                if (_blobParameterExtension != null)
                {
                    _blobParameterExtension.PropertyChanged += Parameter_PropertyChanged;
                }

                // CallerMemberName fills in "BlobParameterExtension" here, since the call is made
                // from that property's setter.
                NotifyPropertyChanged();

            }
        }

        /// <summary>
        /// Null when the company extension has some other implementation of the interface.
        /// </summary>
        public CompanyParameterExtension CompanyParameter => CompanyParameterExtension as CompanyParameterExtension;

        public ICompanyParameterExtension CompanyParameterExtension
        {
            get => _companyParameterExtension;

            set
            {
                if (_companyParameterExtension == value)
                {
                    return;
                }

                if (_companyParameterExtension != null)
                {
                    _companyParameterExtension.PropertyChanged -= Parameter_PropertyChanged;
                }
                _companyParameterExtension = value;
                if (_companyParameterExtension != null)
                {
                    _companyParameterExtension.PropertyChanged += Parameter_PropertyChanged;
                }

                NotifyPropertyChanged();

            }
        }

        public IUserParameterExtension UserParameterExtension
        {
            get => _userParameterExtension;

            set
            {
                if (_userParameterExtension == value)
                {
                    return;
                }

                if (_userParameterExtension != null)
                {
                    _userParameterExtension.PropertyChanged -= Parameter_PropertyChanged;
                }
                _userParameterExtension = value;
                if (_userParameterExtension != null)
                {
                    _userParameterExtension.PropertyChanged += Parameter_PropertyChanged;
                }

                NotifyPropertyChanged();

            }
        }

        #endregion

        #region Contracts
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Méthodes

        /// <summary>
        ///     Évènement survenant lorsqu'une propriété est modifié.
        /// </summary>
        /// <param name="propertyName">Nom de la propriété. Par défaut null.</param>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Événements

        /// <summary>
        ///     Évènement survenant lorsqu'une propriété d'une extension de paramètres est modifiée.
        /// </summary>
        /// <param name="sender">Expéditeur.</param>
        /// <param name="e">Arguments.</param>
        private void Parameter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Passes on the inner extension's property name unchanged, with this object as sender,
            // so listeners cannot tell which extension changed.
            NotifyPropertyChanged(e.PropertyName);
        }
        #endregion
    }
}
