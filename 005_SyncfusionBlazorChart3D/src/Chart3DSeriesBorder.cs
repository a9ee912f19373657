/*
 * Configures the border colour and width of its parent series. The parent arrives as a cascading
 * parameter, or as the Tracker when one is set. Each setter pushes the change to the series
 * renderer's customization at once and remembers that a redraw is needed. OnParametersSet then
 * processes the renderer's render queue once for all changes made in that pass.
 */
using System.ComponentModel;
using Syncfusion.Blazor.Chart3D.Internal;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Chart3D
{
    /// <summary>
    /// Represents the color and the width of the series border.
    /// </summary>
    public class Chart3DSeriesBorder : Chart3DSubComponent
    {
        [CascadingParameter]
        private Chart3DSeries? Series { get; set; } = null;

        string color;
        double width = 1;
        /// <summary>
        /// True only when a change happened while a parent series was present, so OnParametersSet
        /// has something to redraw.
        /// </summary>
        bool isPropertyChanged = false;

        /// <summary>
        /// Specifies the color of the series border.
        /// </summary>
        [Parameter]
        public string Color
        {
            get 
            {
                return color; 
            }

            set
            {
                if (this.color != value)
                {
                    // The customization is applied immediately, but drawing is deferred to
                    // OnParametersSet, so a Color and a Width change in the same pass lead to one
                    // render.
                    this.color = value;
                    this.Series?.Renderer?.UpdateCustomization("Color");
                    this.isPropertyChanged = this.Series != null;
                }
            }
        }

        /// <summary>
        /// Specifies the width of the series border in terms of pixel.
        /// </summary>
        [Parameter]
        public double Width
        {
            get 
            {
                return width; 
            }

            set
            {
                if (this.width != value)
                {
                    this.width = value;
                    this.Series?.Renderer?.UpdateCustomization("Width");
                    this.isPropertyChanged = this.Series != null;
                }
            }
        }

        /// <summary>
        /// Method invoked after each time the component has been initialized.The ongoing initialization process can re-render the component multiple times before completing
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        protected override void OnInitialized()
        {
            base.OnInitialized();
            
            // When a Tracker exists, it replaces the cascading series; the cast throws if the
            // Tracker is not a Chart3DSeries.
            if(this.Tracker != null)
            {
                this.Series = (Chart3DSeries)this.Tracker;
            }
            
            this.Series?.UpdateSeriesProperties("Border", this);
        }

        /// <summary>
        ///  Method invoked when the component has received parameters from its parent in the render tree, and the incoming values have been assigned to properties.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        protected override  void OnParametersSet()
        {
            base.OnParametersSet();

            if (this.isPropertyChanged)
            {
                // The flag is cleared before the queue is processed, so each batch of changes is
                // rendered only once.
                this.isPropertyChanged = false;
                this.Series?.Renderer?.ProcessRenderQueue();
            }
        }

        internal override void ComponentDispose()
        {
            // Drops the references to the series and the child content.
            this.Series = null;
            this.ChildContent = null;
        }
    }
}
