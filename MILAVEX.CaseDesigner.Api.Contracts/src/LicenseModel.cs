/*
 * Lists the license kinds; serializers that honor EnumMember read and write each one as its
 * lowercase name.
 */
using System.Runtime.Serialization;

namespace MILAVEX.CaseDesigner.Api.Contracts;

public enum LicenseModel
{
    [EnumMember(Value="unknown")]
    Unknown, 
    [EnumMember(Value="trial")]
    Trial,
    [EnumMember(Value="subscription")]
    Subscription,
    [EnumMember(Value="permanent")]
    Permanent
}
