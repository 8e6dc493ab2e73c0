// Stand-in for the QLM licence server client (QlmLicenseLib): the enum members this project names; values are the stand-in's own.
namespace QlmLicenseLib;

public enum ELicenseModel { LicenseUnknown, LicenseTrial, LicensePermanent, LicenseSubscription }

public enum ELicenseType
{
    eLicenseTypeEvaluation = 1, eLicenseTypeTrial, eLicenseTypePermanent, eLicenseTypePerpetual, eLicenseTypeSubscription, eLicenseTypeFloating
}

[Flags]
public enum ELicenseStatus
{
    lsComputerIDMismatch = 1, lsExpired = 2, lsTampered = 4, lsTerminalServer = 8, lsDateRollback = 16, lsVersionMismatch = 32,
    lsEvaluationExpired = 64
}

public enum EServerErrorCode { ecNone, ecLicenseAlreadyUsed, ecComputerIDTampered, ecActivationSuspended, ecActivationExpired, ecUserExists }

public enum EOrderStatus { osApproved = 1 }

public enum EStoreKeysTo { eStoreKeysToFolder = 1 }

public enum ReturnStatus { rsError }
