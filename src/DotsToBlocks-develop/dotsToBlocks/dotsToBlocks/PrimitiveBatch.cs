/*
 * Collects colored vertices after Begin, which sets the primitive type and clears the list, and
 * renders them all in one DrawUserPrimitives call at End. The primitive count is half the vertex
 * count, so each pair of vertices forms one line segment; for example, 6 vertices draw 3 lines.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace dotsToBlocks
{
    // Draws the vertices added between Begin and End as lines, in the window's pixel coordinates.
    public class PrimitiveBatch
    {
        private GraphicsDevice device;
        private BasicEffect effect;
        private PrimitiveType type;
        private List<VertexPositionColor> vertices = new List<VertexPositionColor>();

        public PrimitiveBatch(GraphicsDevice device)
        {
            this.device = device;
            this.effect = new BasicEffect(device);
            this.effect.VertexColorEnabled = true;
        }

        public void Begin(PrimitiveType type)
        {
            this.type = type;
            this.vertices.Clear();
        }

        public void AddVertex(Vector2 position, Color color)
        {
            this.vertices.Add(new VertexPositionColor(new Vector3(position, 0), color));
        }

        public void End()
        {
            // Passing 0 as top and Height as bottom puts the origin at the window's top-left with
            // y growing downward, so positions map straight to pixels.
            this.effect.Projection = Matrix.CreateOrthographicOffCenter(0, device.Viewport.Width, device.Viewport.Height, 0, 0, 1);
            this.effect.CurrentTechnique.Passes[0].Apply();
            this.device.DrawUserPrimitives(this.type, this.vertices.ToArray(), 0, this.vertices.Count / 2);
        }
    }
}
