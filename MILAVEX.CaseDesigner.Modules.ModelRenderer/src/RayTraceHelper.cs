/*
 * Finds which of several axis-aligned boxes a ray reaches first. GetClosestBoundingBoxByRayTrace
 * normalizes the direction, asks TryGetIntersectionPoint for each box's entry point, and keeps the
 * box whose entry is nearest the origin. It returns null when the sequence is empty or no box is
 * hit ahead of the origin.
 */
using System;
using System.Collections.Generic;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using MILAVEX.CaseDesigner.Core.EyeShot;

public static class RayTraceHelper
{
    // Returns the bounding box closest to the ray origin
    public static BoundingBox GetClosestBoundingBoxByRayTrace(Point3D rayOrigin, Vector3D rayDirection, IEnumerable<BoundingBox> boundingBoxes)
    {
        if (rayDirection.IsZero)
        {
            throw new ArgumentException("Ray direction cannot be zero.", nameof(rayDirection));
        }

        rayDirection.Normalize();

        BoundingBox closestBoundingBox = null;
        double minDistance = double.MaxValue;

        foreach (var boundingBox in boundingBoxes)
        {
            if (TryGetIntersectionPoint(rayOrigin, rayDirection, boundingBox, out var intersectionPoint))
            {
                var distance = rayOrigin.DistanceTo(intersectionPoint);
                // Strict less-than keeps the earlier box when two entries are equally far away.
                if (distance < minDistance)
                {
                    minDistance = distance;
                    closestBoundingBox = boundingBox;
                }
            }
        }

        return closestBoundingBox;
    }

    // Checks if a ray intersects a bounding box and returns the intersection point
    public static bool TryGetIntersectionPoint(Point3D rayOrigin, Vector3D rayDirection, BoundingBox box, out Point3D intersectionPoint)
    {
        intersectionPoint = null;

        // Ray-Box intersection using the slab method
        double tMin = (box.BoxMin.X - rayOrigin.X) / rayDirection.X;
        double tMax = (box.BoxMax.X - rayOrigin.X) / rayDirection.X;

        // A negative direction component gives BoxMin the larger parameter, so the swap keeps each
        // pair ordered as entry then exit.
        if (tMin > tMax) Swap(ref tMin, ref tMax);

        double tyMin = (box.BoxMin.Y - rayOrigin.Y) / rayDirection.Y;
        double tyMax = (box.BoxMax.Y - rayOrigin.Y) / rayDirection.Y;

        if (tyMin > tyMax) Swap(ref tyMin, ref tyMax);

        // Disjoint axis intervals mean a miss. For example, origin (0,0,0), normalized direction
        // about 0.577 per axis, and box (1,1,1)-(2,2,2) give 1.732 to 3.464 on every axis, so tMin
        // is 1.732 and the point is (1,1,1).
        if ((tMin > tyMax) || (tyMin > tMax)) return false;

        if (tyMin > tMin) tMin = tyMin;
        if (tyMax < tMax) tMax = tyMax;

        double tzMin = (box.BoxMin.Z - rayOrigin.Z) / rayDirection.Z;
        double tzMax = (box.BoxMax.Z - rayOrigin.Z) / rayDirection.Z;

        if (tzMin > tzMax) Swap(ref tzMin, ref tzMax);

        if ((tMin > tzMax) || (tzMin > tMax)) return false;

        if (tzMin > tMin) tMin = tzMin;
        if (tzMax < tMax) tMax = tzMax;

        // This also rejects an origin inside the box, because the entry parameter is then
        // negative.
        if (tMin < 0) return false; // Box is behind the ray

        intersectionPoint = rayOrigin + rayDirection * tMin;
        return true;
    }

    // Helper method to swap two double values
    private static void Swap(ref double a, ref double b)
    {
        var temp = a;
        a = b;
        b = temp;
    }
}
