// Stand-in for the map library's Coordinates: latitude/longitude, metres from the world origin, slippy-map tiles.
using System;
using UnityEngine;

public class Coordinates
{
    const double MetresPerDegree = 111319.49;

    public double latitude, longitude;

    public Coordinates(double latitude, double longitude)
    {
        this.latitude = latitude;
        this.longitude = longitude;
    }

    /// <summary>Set once by MoveAvatar at the first location fix.</summary>
    public static Coordinates worldOrigin;

    static double Cos0 { get { return Math.Cos(worldOrigin.latitude * Math.PI / 180); } }

    /// <summary>x = east metres, z = north metres from worldOrigin, y 0.</summary>
    public Vector3 convertCoordinateToVector()
    {
        return new Vector3((float)((longitude - worldOrigin.longitude) * MetresPerDegree * Cos0), 0f,
            (float)((latitude - worldOrigin.latitude) * MetresPerDegree));
    }

    public static Coordinates convertVectorToCoordinates(Vector3 v)
    {
        return new Coordinates(worldOrigin.latitude + v.z / MetresPerDegree,
            worldOrigin.longitude + v.x / (MetresPerDegree * Cos0));
    }

    /// <summary>The Web Mercator tile (floored x, y) holding this point.</summary>
    public Vector2 tileCoordinates(int zoom)
    {
        double n = Math.Pow(2, zoom), lat = latitude * Math.PI / 180;
        double x = (longitude + 180) / 360 * n;
        double y = (1 - Math.Log(Math.Tan(lat) + 1 / Math.Cos(lat)) / Math.PI) / 2 * n;
        return new Vector2((float)Math.Floor(x), (float)Math.Floor(y));
    }

    /// <summary>The point at a fractional tile position.</summary>
    public static Coordinates fromTile(double x, double y, int zoom)
    {
        double n = Math.Pow(2, zoom);
        double lat = Math.Atan(Math.Sinh(Math.PI * (1 - 2 * y / n))) * 180 / Math.PI;
        return new Coordinates(lat, x / n * 360 - 180);
    }
}
