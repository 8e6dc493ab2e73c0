/*
 * Holds how an extrusion's two ends are cut and its length, and converts that to and from an
 * underscore-separated tag string. Create parses a tag part by part, building successive immutable
 * copies through WithCut and WithLength. ToString writes the reverse form. The implicit string
 * conversions route through those two methods.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MILAVEX.CaseDesigner.Models;

public record ExtrusionCuttingInfo
{
    private ChamferType _leftCut;
    private ChamferType _rightCut;
    private double _length;

    /// <summary>
    /// The private constructor makes Create, or the string conversion, the way to obtain an
    /// instance from outside the type.
    /// </summary>
    private ExtrusionCuttingInfo() { }

    public ChamferType LeftCut
    {
        get => _leftCut;
        private set => _leftCut = value;
    }

    public ChamferType RightCut
    {
        get => _rightCut;
        private set => _rightCut = value;
    }

    public double Length
    {
        get => _length;
        private set => _length = value;
    }

    /// <summary>
    /// Immutably create a new copy
    /// </summary>
    public ExtrusionCuttingInfo WithCut(HorizontalOrientation side, ChamferType chamferType)
    {
        // Only the cut for the given side is replaced; any other HorizontalOrientation value
        // returns a copy with both cuts unchanged.
        return this with
        {
            LeftCut = side == HorizontalOrientation.Left ? chamferType : LeftCut,
            RightCut = side == HorizontalOrientation.Right ? chamferType : RightCut
        };
    }

    public ExtrusionCuttingInfo WithLength(double length)
    {
        return this with { Length = length };
    }

    public static ExtrusionCuttingInfo Create(string tag)
    {
        // A null or empty tag returns this instance: Length is 0 and both cuts hold the default
        // ChamferType value.
        var result = new ExtrusionCuttingInfo();
        if (string.IsNullOrEmpty(tag))
        {
            return result;
        }

        string[] tagParts = tag.Split("_");
        // Parts are matched by substring, so "LEFT=STANDING" as written by ToString still matches
        // "LEFT=STAND". A later part for the same side overrides an earlier one, and parts that
        // match nothing are ignored. For example, "LEFT=STAND_LENGTH=120.5" gives a standing left
        // cut, leaves the right cut at its default and sets the length to 120.5.
        foreach (string part in tagParts)
        {
            if (part.Contains("LEFT=STAND"))
            {
                result = result.WithCut(HorizontalOrientation.Left, ChamferType.Standing);
            }
            else if (part.Contains("RIGHT=STAND"))
            {
                result = result.WithCut(HorizontalOrientation.Right, ChamferType.Standing);
            }
            else if (part.Contains("LEFT=FLAT"))
            {
                result = result.WithCut(HorizontalOrientation.Left, ChamferType.Flat);
            }
            else if (part.Contains("RIGHT=FLAT"))
            {
                result = result.WithCut(HorizontalOrientation.Right, ChamferType.Flat);
            }
            else if (part.Contains("LENGTH"))
            {
                // The text after the last "=" is parsed with the invariant culture, so "." is the
                // decimal separator regardless of machine settings.
                result = result.WithLength(double.Parse(part.Split("=").Last(),
                    CultureInfo.InvariantCulture));
            }
        }

        return result;
    }

    public override string ToString()
    {
        List<string> tags = [];
        // Cuts equal to None are left out, while the length is always written, so every tag ends
        // with a LENGTH part.
        if (LeftCut != ChamferType.None)
        {
            tags.Add("LEFT=" + LeftCut.ToString().ToUpper());
        }

        if (RightCut != ChamferType.None)
        {
            tags.Add("RIGHT=" + RightCut.ToString().ToUpper());
        }

        tags.Add("LENGTH=" + Length.ToString(CultureInfo.InvariantCulture));

        return string.Join("_", tags);
    }

    public static implicit operator string(ExtrusionCuttingInfo info) => info.ToString();
    public static implicit operator ExtrusionCuttingInfo(string tag) => Create(tag);
}
