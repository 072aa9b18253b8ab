/*
 * Navigation payload that hands the more-info page both the user's profile and the conversion
 * result it describes, set together through the constructor.
 */
using CalKj.Core.Models;

namespace CalKj.Core.PageModels.Parameters
{
    public class MoreInfoParameters
    {
        public MoreInfoParameters(Profile profile, EnergyConversionResult energyConversionResult)
        {
            Profile = profile;
            EnergyConversionResult = energyConversionResult;
        }

        public Profile Profile { get; set; }

        public EnergyConversionResult EnergyConversionResult { get; set; }


        
    }
}
