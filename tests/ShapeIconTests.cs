using Prirotra.Shared;
using UnityEngine;
using Xunit;

// The game's statics (Player.m_localPlayer, ObjectDB.instance, ...) are shared by all tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ShapeIconTests
{
  [Fact]
  public void DrawsANamedShadedIconFromGeometry()
  {
    // A round head on a trapezoid body.
    Sprite sprite = ShapeIcon.Create("shield", (x, y) =>
      ShapeIcon.Ellipse(x, y, 64.5f, 88, 30, 30) || ShapeIcon.Trapezoid(x, y, 10, 70, 24, 104, 44, 84));

    Assert.Equal("shield", sprite.name);
    Texture2D texture = sprite.texture;
    Assert.Equal(128, texture.width);
    Assert.Equal(128, texture.height);
    Color32[] pixels = texture.GetPixels32();
    Color32 At(int x, int y) => pixels[y * 128 + x];

    Assert.Equal(0, At(2, 2).a);       // outside
    Assert.Equal(255, At(64, 40).a);   // well inside the body
    Assert.Equal(255, At(64, 88).a);   // and the head
    // The ellipse's left edge at x = 34.5 cuts its pixel in half.
    Assert.InRange(At(34, 88).a, 60, 200);
    // Grey, and the rim by the outline darker than the inside.
    Color32 inside = At(46, 88), rim = At(35, 88);
    Assert.True(inside.r == inside.g && inside.g == inside.b);
    Assert.True(rim.r < inside.r, rim.r + " vs " + inside.r);
  }

  [Fact]
  public void TrapezoidAndEllipseRules()
  {
    // Bottom 0..100 at y 0, top 40..60 at y 10.
    Assert.True(ShapeIcon.Trapezoid(50, 5, 0, 10, 0, 100, 40, 60));
    Assert.False(ShapeIcon.Trapezoid(50, 11, 0, 10, 0, 100, 40, 60));  // above the band
    Assert.False(ShapeIcon.Trapezoid(50, -1, 0, 10, 0, 100, 40, 60));  // below it
    // Halfway up, the left side has slanted in to x = 20.
    Assert.True(ShapeIcon.Trapezoid(21, 5, 0, 10, 0, 100, 40, 60));
    Assert.False(ShapeIcon.Trapezoid(19, 5, 0, 10, 0, 100, 40, 60));

    Assert.True(ShapeIcon.Ellipse(10, 5, 10, 5, 4, 2));
    Assert.True(ShapeIcon.Ellipse(14, 5, 10, 5, 4, 2));    // on the edge
    Assert.False(ShapeIcon.Ellipse(10, 7.5f, 10, 5, 4, 2)); // past the short radius
  }
}
