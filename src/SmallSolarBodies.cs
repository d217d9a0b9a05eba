/// <summary>
/// Holds fixed orbital, rotation and size data for a set of small bodies as shared static
/// instances, built once by the static constructor. Each entry passes, in order, semi-major axis,
/// eccentricity, inclination, ascending node, argument of pericenter, mean anomaly, period in
/// years, orbit epoch, rotation period in days, rotation epoch and radius. SmallSolarBody turns
/// these into orbit, rotation and body-math objects on request.
/// </summary>
public static class SmallSolarBodies
{

    public static SmallSolarBody Ceres;
    public static SmallSolarBody Makemake;
    public static SmallSolarBody Haumea;
    public static SmallSolarBody Sedna;
    public static SmallSolarBody Eris;
    public static SmallSolarBody Eros;
    public static SmallSolarBody Golevka;
    public static SmallSolarBody Ida;
    public static SmallSolarBody Kleopatra;

    static SmallSolarBodies()
    {
        // For Ceres, GetEllipticalOrbit receives a pericenter distance of 2.7677 × (1 - 0.0758) ≈
        // 2.558 AU and a period of 4.6045 × 365.25 ≈ 1681.8 days.
        Ceres = new SmallSolarBody(2.76767791063642, 0.075823609106507, 10.5929921287545, 80.3290165115431,
                                   72.5724304218502,
                                   114.560086921416, 4.60448988881176, 2457087.5, 0.3781, 2457087.5, 473);
        Makemake = new SmallSolarBody(45.64, 0.1519, 28.998, 79.416, 245.848, 213.919, 308.329, 2453600.5,
                                      0.32379166666666664, 2453600.5, 739);
        Haumea = new SmallSolarBody(43.339, 0.1888, 28.195, 121.895, 239.512, 198.075, 285.312, 2453600.5,
                                    0.16314166666666666, 2453600.5, 718);
        Sedna = new SmallSolarBody(542.663882225888, 0.859527889849002, 11.9283993821884, 144.466234716329,
                                   311.010910208869,
                                   358.222637723488, 12641.67, 2453600.5, 0.4166666666666667, 2453600.5, 995);
        Eris = new SmallSolarBody(67.709, 0.4416, 44.177, 35.875, 151.311, 197.538, 557.148, 2453600.5, 1.08,
                                  2453600.5,
                                  1163);
        Eros = new SmallSolarBody(1.458261, 0.2228856, 10.830143, 304.430882, 178.613184, 208.403434, 1.761,
                                  2453600.5,
                                  0.21958333333333332, 2453600.5, 16.84);
        Golevka = new SmallSolarBody(2.51205, 0.6011738, 2.28701, 212.1656, 65.25133, 159.898367, 3.995, 2452000.5,
                                     0.2510833333333333, 2452000.5, 0.265);
        Ida = new SmallSolarBody(2.863731, 0.043109, 1.13711, 324.58605, 113.017101, 131.594945, 4.8417, 2449228,
                                 0.19291666666666665,
                                 2449228, 15.7);
        Kleopatra = new SmallSolarBody(2.791, 0.2531, 13.138, 215.699, 179.35, 225.804, 4.67, 2450800.5, 0.224375,
                                       2450800.5,
                                       110);
    }
}
