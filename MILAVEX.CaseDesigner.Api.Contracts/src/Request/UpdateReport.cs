/*
 * Describes a report by Guid id, with a name, optional layout bytes and an integer type code.
 */
using System;

namespace MILAVEX.CaseDesigner.Api.Contracts.Request;

public class UpdateReport
{
    public Guid Id { get; init; }
    
    public string Name { get; init; } = string.Empty;

    public byte[]? Layout { get; init; }

    public int Type { get; init; }
}
