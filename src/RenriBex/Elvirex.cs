/*
 * Implements an app extension that keeps the extension's parameter object in a static property and
 * seeds default item families. Initialize looks up seven item families by code in the given unit
 * of work and creates each missing one as a system family, saving it through its view model. It
 * throws only after all seven have been handled, if any save failed. SetParameterExtension and
 * SetDefaultValueToParameters both replace the shared parameter object, and the latter also fills
 * empty counters. Start and Stop do no work.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.API.Extensions.Interfaces.Parameters;
using Rennovel.Framework.Business.Controllers;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Models.Extensions;
using System;

namespace Rennovel.Gescom.RenriBex
{
    public class Elvirex : IApiAppExtension
    {
        public Elvirex() : base()
        {

        }
        /// <summary>
        /// Static, so every Elvirex instance shares it; GetExtensionParameterObject returns null
        /// until SetParameterExtension or SetDefaultValueToParameters has stored an object.
        /// </summary>
        private static ParameterExtension _parametersExtensions;

        public static ParameterExtension ParametersExtensions
        {
            get { return _parametersExtensions; }
            set { _parametersExtensions = value; }
        }

        public object GetExtensionParameterObject()
        {
            return ParametersExtensions;
        }

        public void Initialize(PUnitOfWork uow)
        {
            // Switched on before any family is looked up or created in this unit of work.
            uow.TrackPropertiesModifications = true;

            // The lookup is an equality match on Code; a family that already exists is left
            // untouched, so repeated runs create nothing new.
            ItemFamily b = uow.FindObject<ItemFamily>(new BinaryOperator(nameof(ItemFamily.Code), "BanChai"));

            // Stays true when the family already exists, so only a failed save can make it false;
            // the same pattern repeats for each family below.
            Boolean rbol = true;

            if (b == null)
            {
                b = new ItemFamily(uow);
                ItemFamilyViewModel fvm = ItemFamilyViewModel.Create(b);
                b.Name = "Banquettes & Chaises";
                b.Code = "BanChai";
                b.IsSystem = true;
                rbol = fvm.Save();
            }

            ItemFamily o = uow.FindObject<ItemFamily>(new BinaryOperator(nameof(ItemFamily.Code), "Occ"));
            Boolean rocc = true;

            if (o == null)
            {
                o = new ItemFamily(uow);
                ItemFamilyViewModel fvm = ItemFamilyViewModel.Create(o);
                o.Name = "Occasions";
                o.Code = "Occ";
                o.IsSystem = true;
                rocc = fvm.Save();
            }

            ItemFamily pa = uow.FindObject<ItemFamily>(new BinaryOperator(nameof(ItemFamily.Code), "PiaAcou"));
            Boolean rpaa = true;

            if (pa == null)
            {
                pa = new ItemFamily(uow);
                ItemFamilyViewModel fvm = ItemFamilyViewModel.Create(pa);
                pa.Name = "Pianos acoustiques";
                pa.Code = "PiaAcou";
                pa.IsSystem = true;
                rpaa = fvm.Save();
            }

            ItemFamily pn = uow.FindObject<ItemFamily>(new BinaryOperator(nameof(ItemFamily.Code), "PiaNum"));
            Boolean rpn = true;

            if (pn == null)
            {
                pn = new ItemFamily(uow);
                ItemFamilyViewModel fvm = ItemFamilyViewModel.Create(pn);
                pn.Name = "Pianos numériques";
                pn.Code = "PiaNum";
                pn.IsSystem = true;
                rpn = fvm.Save();
            }

            ItemFamily pl = uow.FindObject<ItemFamily>(new BinaryOperator(nameof(ItemFamily.Code), "Locations"));
            Boolean rpl = true;

            if (pl == null)
            {
                pl = new ItemFamily(uow);
                ItemFamilyViewModel fvm = ItemFamilyViewModel.Create(pl);
                pl.Name = "Locations";
                pl.Code = "Locations";
                pl.IsSystem = true;
                rpl = fvm.Save();
            }

            ItemFamily a = uow.FindObject<ItemFamily>(new BinaryOperator(nameof(ItemFamily.Code), "Acces"));
            Boolean ra = true;

            if (a == null)
            {
                a = new ItemFamily(uow);
                ItemFamilyViewModel fvm = ItemFamilyViewModel.Create(a);
                a.Name = "Accessoires";
                a.Code = "Acces";
                a.IsSystem = true;
                ra = fvm.Save();
            }
            ItemFamily c = uow.FindObject<ItemFamily>(new BinaryOperator(nameof(ItemFamily.Code), "Cordes"));
            Boolean rc = true;

            if (c == null)
            {
                c = new ItemFamily(uow);
                ItemFamilyViewModel fvm = ItemFamilyViewModel.Create(c);
                c.Name = "Cordes";
                c.Code = "Cordes";
                c.IsSystem = true;
                rc = fvm.Save();
            }

            // Saves are not short-circuited: every missing family is attempted first, so if only
            // Cordes fails, the other six are still saved before this single exception is thrown,
            // and its message does not say which family failed.
            if (!ra || !rpl || !rpn || !rpaa || !rocc || !rbol || !rc)
            {
                throw new Exception("Problème lors de la création des familles par défaut");
            }
        }

        public void SetDefaultValueToParameters(IParameterExtension extension)
        {
            // A non-null extension of another type makes the cast throw InvalidCastException; the
            // object is stored before defaults are applied, so they land on the shared instance.
            ParametersExtensions = (ParameterExtension)extension;
            // Only null or empty counters are set, and existing values are kept; for example, an
            // empty CounterPiano becomes PIA000001 and an empty CounterLeasing becomes LEAS000001.
            if (string.IsNullOrEmpty(_parametersExtensions.CompanyParameter.CounterPiano))
            {
                _parametersExtensions.CompanyParameter.CounterPiano = "PIA000001";
            }
            if (string.IsNullOrEmpty(_parametersExtensions.CompanyParameter.CounterLeasing))
            {
                _parametersExtensions.CompanyParameter.CounterLeasing = "LEAS000001";
            }

        }

        /// <summary>
        /// Leaves user parameters unchanged.
        /// </summary>
        public void SetDefaultValueToUserParameters(IParameterExtension obj, PUnitOfWork uow)
        {

        }

        public void SetParameterExtension(IParameterExtension extension)
        {
            // Same cast and store as SetDefaultValueToParameters, without filling any defaults.
            ParametersExtensions = (ParameterExtension)extension;
        }

        /// <summary>
        /// Start and Stop always report success.
        /// </summary>
        public bool Start()
        {
            return true;
        }

        public bool Stop()
        {
            return true;
        }
    }
}
