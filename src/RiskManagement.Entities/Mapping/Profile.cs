/*
 * Registers AutoMapper maps between each directory entity and its wrapper in both directions. It
 * also adds same-type maps for each of them and for Department and Workplace, and these copy one
 * instance onto another or into a new one.
 */
namespace RiskManagement.Entities.Mapping;

using Company;
using Company.Wrappers;
using Directory;

internal class Profile : AutoMapper.Profile
{
    public Profile()
    {
        // Members are matched by name. Nested lists such as DangerWrapper.DangerFactors are
        // converted element by element through the pair maps below, and Danger.IsArchived has no
        // wrapper counterpart, so it is not set from a wrapper.
        CreateMap<DangerWrapper, Danger>();
        CreateMap<Danger, DangerWrapper>();
        CreateMap<Danger, Danger>();
        CreateMap<DangerWrapper, DangerWrapper>();

        CreateMap<ConsequenceWrapper, Consequence>();
        CreateMap<Consequence, ConsequenceWrapper>();
        CreateMap<Consequence, Consequence>();
        CreateMap<ConsequenceWrapper, ConsequenceWrapper>();

        CreateMap<DangerFactorWrapper, DangerFactor>();
        // DangerFactor.DangerSources becomes a List<DangerSourceWrapper> through the DangerSource
        // map.
        CreateMap<DangerFactor, DangerFactorWrapper>();
        CreateMap<DangerFactor, DangerFactor>();
        CreateMap<DangerFactorWrapper, DangerFactorWrapper>();

        CreateMap<DangerSourceWrapper, DangerSource>();
        CreateMap<DangerSource, DangerSourceWrapper>();
        CreateMap<DangerSource, DangerSource>();
        CreateMap<DangerSourceWrapper, DangerSourceWrapper>();

        // Equipment.Type and the inherited Alias have no member in EquipmentWrapper, so the
        // wrapper does not carry them.
        CreateMap<EquipmentWrapper, Equipment>();
        CreateMap<Equipment, EquipmentWrapper>();
        CreateMap<Equipment, Equipment>();
        CreateMap<EquipmentWrapper, EquipmentWrapper>();

        CreateMap<EstimateObjectWrapper, EstimateObject>();
        CreateMap<EstimateObject, EstimateObjectWrapper>();
        CreateMap<EstimateObject, EstimateObject>();
        CreateMap<EstimateObjectWrapper, EstimateObjectWrapper>();

        CreateMap<ExposureWrapper, Exposure>();
        CreateMap<Exposure, ExposureWrapper>();
        CreateMap<Exposure, Exposure>();
        CreateMap<ExposureWrapper, ExposureWrapper>();

        CreateMap<FrequencyWrapper, Frequency>();
        CreateMap<Frequency, FrequencyWrapper>();
        CreateMap<Frequency, Frequency>();
        CreateMap<FrequencyWrapper, FrequencyWrapper>();

        CreateMap<MeasureWrapper, Measure>();
        CreateMap<Measure, MeasureWrapper>();
        CreateMap<Measure, Measure>();
        CreateMap<MeasureWrapper, MeasureWrapper>();

        CreateMap<ProfStandardCodeWrapper, ProfStandardCode>();
        CreateMap<ProfStandardCode, ProfStandardCodeWrapper>();
        CreateMap<ProfStandardCode, ProfStandardCode>();
        CreateMap<ProfStandardCodeWrapper, ProfStandardCodeWrapper>();

        // These two have only same-type maps and no wrapper counterpart.
        CreateMap<Department, Department>();
        CreateMap<Workplace, Workplace>();
    }
}
