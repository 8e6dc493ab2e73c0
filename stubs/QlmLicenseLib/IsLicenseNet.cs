// Stand-in for the IsLicenseNet licence library: only the licence type names that DebuggingLicenseServiceMock switches on.
namespace IsLicenseNet;

public enum ELicenseType { ELT_DEVELOPER = 1, ELT_PRODUCTION, ELT_SUBSCRIPTION, ELT_TRIAL }
