namespace Syncfusion.Blazor.LinearGauge.Internal
{
   /// <summary>
   /// Represents the animation settings for elements.
   /// </summary>
   public class AnimationSettings
   {
      /// <summary>
      /// Gets or sets the minimum axis value for animation.
      /// </summary>
      public double Minimum { get; set; }

      /// <summary>
      /// Gets or sets the maximum axis value for animation.
      /// </summary>
      public double Maximum { get; set; }

      /// <summary>
      /// Gets or sets the animation duration.
      /// </summary>
      public double Duration { get; set; }

      /// <summary>
      /// Gets or sets the orientation of the animation.
      /// </summary>
      public string Orientation { get; set; } = string.Empty;

      /// <summary>
      /// Gets or sets a value indicating whether the axis is inversed.
      /// </summary>
      public bool IsInversed { get; set; }

      /// <summary>
      /// Gets or sets a value indicating whether the opposed position is active.
      /// </summary>
      public bool OpposedPosition { get; set; }

      /// <summary>
      /// Gets or sets the pointer type.
      /// </summary>
      public string PointerType { get; set; } = string.Empty;

      /// <summary>
      /// Gets or sets the pointer value.
      /// </summary>
      public double PointerValue { get; set; }

      /// <summary>
      /// Gets or sets the pointer height.
      /// </summary>
      public double PointerHeight { get; set; }

      /// <summary>
      /// Gets or sets the pointer width.
      /// </summary>
      public double PointerWidth { get; set; }

      /// <summary>
      /// Gets or sets the placement.
      /// </summary>
      public string Placement { get; set; } = string.Empty;

      /// <summary>
      /// Gets or sets the rectangle y position.
      /// </summary>
      public double RectY { get; set; }

      /// <summary>
      /// Gets or sets the rectangle height.
      /// </summary>
      public double RectHeight { get; set; }

      /// <summary>
      /// Gets or sets the marker type.
      /// </summary>
      public string MarkerType { get; set; } = string.Empty;

      /// <summary>
      /// Gets or sets the pointer bound x position.
      /// </summary>
      public double PointerBoundX { get; set; }

      /// <summary>
      /// Gets or sets the pointer bound y position.
      /// </summary>
      public double PointerBoundY { get; set; }

      /// <summary>
      /// Gets or sets the pointer bound height.
      /// </summary>
      public double PointerBoundHeight { get; set; }

      /// <summary>
      /// Gets or sets the pointer bound width.
      /// </summary>
      public double PointerBoundWidth { get; set; }

      /// <summary>
      /// Gets or sets the container type.
      /// </summary>
      public string ContainerType { get; set; } = string.Empty;

      /// <summary>
      /// Gets or sets the corner radius.
      /// </summary>
      public double CornerRadius { get; set; }

      /// <summary>
      /// Gets or sets the container width.
      /// </summary>
      public double ContainerWidth { get; set; }

      /// <summary>
      /// Gets or sets the animation identifier.
      /// </summary>
      public string AnimationId { get; set; } = string.Empty;

      /// <summary>
      /// Gets or sets the previous pointer value.
      /// </summary>
      public double PreviousPointerValue { get; set; }

      /// <summary>
      /// Gets or sets the delta value.
      /// </summary>
      public double Delta { get; set; }

      /// <summary>
      /// Gets or sets the position.
      /// </summary>
      public string Position { get; set; } = string.Empty;
   }
}
