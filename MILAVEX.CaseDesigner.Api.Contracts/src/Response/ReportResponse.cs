/*
 * Returns a report by Guid id, with a name, optional layout bytes, a type code and a last-modified
 * stamp.
 */
using System;

namespace MILAVEX.CaseDesigner.Api.Contracts.Response;

public class ReportResponse
{
    public Guid Id { get; set; }

    public string Name { get; set; } = "";

    public byte[]? Layout { get; set; }

    public int Type { get; set; }

    public long LastModifiedStamp { get; set; }
}
