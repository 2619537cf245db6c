using UnityEngine;

namespace Prirotra.Shared
{
  // Draws an icon from geometry at 128px instead of scaling up the 64px inventory icons.
  internal static class ShapeIcon
  {
    private const int Size = 128;

    // inside decides coverage in pixel units: x to the right, y from the bottom.
    internal static Sprite Create(string name, System.Func<float, float, bool> inside)
    {
      // Coverage from 4x4 samples per pixel, for smooth outlines.
      var coverage = new float[Size * Size];
      for (int y = 0; y < Size; y++)
      for (int x = 0; x < Size; x++)
      {
        int hits = 0;
        for (int sy = 0; sy < 4; sy++)
        for (int sx = 0; sx < 4; sx++)
          if (inside(x + (sx + 0.5f) / 4f, y + (sy + 0.5f) / 4f)) hits++;
        coverage[y * Size + x] = hits / 16f;
      }

      // Distance to the edge, for the rim and depth shading.
      var distance = new float[Size * Size];
      for (int y = 0; y < Size; y++)
      for (int x = 0; x < Size; x++)
        distance[y * Size + x] = coverage[y * Size + x] > 0 ? DistanceToEdge(coverage, x, y) : 0;

      var pixels = new Color32[Size * Size];
      for (int y = 0; y < Size; y++)
      for (int x = 0; x < Size; x++)
      {
        float alpha = coverage[y * Size + x];
        byte brightness = (byte)(Mathf.Clamp01(alpha > 0 ? Shade(distance, x, y) : 1f) * 255);
        pixels[y * Size + x] = new Color32(brightness, brightness, brightness, (byte)(alpha * 255));
      }

      var texture = new Texture2D(Size, Size, TextureFormat.RGBA32, false);
      texture.filterMode = FilterMode.Bilinear;
      texture.wrapMode = TextureWrapMode.Clamp;
      texture.SetPixels32(pixels);
      texture.Apply();

      var sprite = Sprite.Create(texture, new Rect(0, 0, Size, Size), new Vector2(0.5f, 0.5f), 100f);
      sprite.name = name;
      return sprite;
    }

    // Brightness of a pixel inside the shape: noise, a left-to-right light falloff, a dark rim
    // along the outline and a darker ring where the shape is thick.
    private static float Shade(float[] distance, int x, int y)
    {
      // Two noise scales: a broad one for structure and a fine one for grain.
      float broad = Mathf.PerlinNoise(x * 0.07f + 3.1f, y * 0.07f + 7.7f);
      float grain = Mathf.PerlinNoise(x * 0.19f + 11.3f, y * 0.19f + 1.9f);
      float noise = broad * 0.6f + grain * 0.4f;
      float value = Mathf.Lerp(NoiseLow, NoiseHigh, noise);
      // Light from the left, falling off to the right.
      value *= Mathf.Lerp(Sunlit, Shadowed, x / (float)Size);
      float edge = distance[y * Size + x];
      if (edge < Rim) // A fixed band inside the outline (not relative to the shape's thickness).
      {
        value *= Mathf.Lerp(RimDark, 1f, edge / Rim);
      }
      else if (edge >= DeepFrom && edge < DeepTo && DeepNearby(distance, x, y))
      {
        // A darker ring a little inside the outline, only where the shape is thick nearby.
        value *= Deepen;
      }
      return value;
    }

    private static readonly float NoiseLow = 0.78f; // Darkest noise value.
    private static readonly float NoiseHigh = 1f;
    private static readonly float Sunlit = 1f;      // Left edge of the icon.
    private static readonly float Shadowed = 0.86f; // Right edge of the icon.
    private const float Rim = 2.5f;                 // Width of the band along the edge.
    private static readonly float RimDark = 0.55f;  // How dark the band is by the outline.
    private const float DeepFrom = 6f, DeepTo = 8f; // The ring after the band.
    private const int DeepReach = 5;                // How far DeepNearby looks.
    private static readonly float Deepen = 0.62f;   // And how dark that ring gets.

    // true if any pixel within DeepReach is at least 13px from the edge.
    private static bool DeepNearby(float[] distance, int x, int y)
    {
      for (int dy = -DeepReach; dy <= DeepReach; dy++)
      for (int dx = -DeepReach; dx <= DeepReach; dx++)
      {
        int nx = x + dx, ny = y + dy;
        if (nx < 0 || ny < 0 || nx >= Size || ny >= Size) continue;
        if (distance[ny * Size + nx] >= 13f) return true;
      }
      return false;
    }

    // true if (x, y) lies in a trapezoid whose left and right edges run from bottom to top.
    internal static bool Trapezoid(float x, float y, float bottom, float top,
                                   float bottomLeft, float bottomRight, float topLeft, float topRight)
    {
      if (y < bottom || y > top) return false;
      float t = (y - bottom) / (top - bottom);
      float left = Mathf.Lerp(bottomLeft, topLeft, t);
      float right = Mathf.Lerp(bottomRight, topRight, t);
      return x >= left && x <= right;
    }

    internal static bool Ellipse(float x, float y, float cx, float cy, float rx, float ry)
    {
      float nx = (x - cx) / rx, ny = (y - cy) / ry;
      return nx * nx + ny * ny <= 1f;
    }

    // How far DistanceToEdge searches.
    private const int MaxDistance = 16;

    // Distance to the nearest pixel outside the shape, at most MaxDistance.
    private static float DistanceToEdge(float[] coverage, int x, int y)
    {
      int best = MaxDistance * MaxDistance; // square: avoids sqrt in the loop
      for (int dy = -MaxDistance; dy <= MaxDistance; dy++)
      {
        int ny = y + dy;
        for (int dx = -MaxDistance; dx <= MaxDistance; dx++)
        {
          int d = dx * dx + dy * dy;
          if (d >= best) continue;
          int nx = x + dx;
          // Out of bounds reads as outside the shape.
          if (nx < 0 || ny < 0 || nx >= Size || ny >= Size || coverage[ny * Size + nx] < 0.5f)
            best = d;
        }
      }
      return Mathf.Sqrt(best);
    }
  }
}
