/*
 * Registers two rights features, for pianos and for leasings. GetExtensionFeatures builds a
 * Feature for each under the given category. It also records in the caller's dictionary which
 * entity type each feature code maps to.
 */
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.Commons.Security.Features;
using Rennovel.Gescom.RenriBex.Models;
using System.Collections.Generic;

namespace Rennovel.Gescom.RenriBex
{
    public class Rights : IRightsExtension
    {
        private const string LEASING_FEATURE_CODE = "SIBLEAS";
        private const string PIANO_FEATURE_CODE = "SIBPIA";

        /// <summary>
        /// Methods to implement in order to extend features, generates menu & Assert
        /// Warning : Code is unique throughout software
        /// </summary>
        public List<FeatureBase> GetExtensionFeatures(string categCode, Dictionary<string, FeatureData> extensionFeatureData)
        {
            List<FeatureBase> features = new List<FeatureBase>();
            Feature feature_Instrument = new Feature("Pianos", PIANO_FEATURE_CODE, categCode, EFeatureTypeOfAuthorization.CRUDE);
            Feature feature_Leasing = new Feature("Leasings", LEASING_FEATURE_CODE, categCode, EFeatureTypeOfAuthorization.DoucleCrude);

            features.Add(feature_Instrument);
            features.Add(feature_Leasing);

            // Dictionary.Add throws ArgumentException when a code is already present, so a second
            // call with the same dictionary fails.
            extensionFeatureData.Add(PIANO_FEATURE_CODE, new FeatureData(PIANO_FEATURE_CODE, typeof(Piano)));
            extensionFeatureData.Add(LEASING_FEATURE_CODE, new FeatureData(LEASING_FEATURE_CODE, typeof(Models.NewEntities.Leasing)));

            return features;
        }
    }
}
