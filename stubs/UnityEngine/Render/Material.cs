// Stand-in for Unity's Material: keeps its shader, name and main colour; draws nothing.
using UnityEngine;

namespace UnityEngine
{
    /// <summary>
    /// A material asset. <see cref="Renderer.material"/> makes a copy owned by that renderer.
    /// </summary>
    public class Material : Object
    {
        private Shader materialShader;
        private Color mainColor = Color.white;
        private Renderer instanceOwner;

        /// <summary>A white material using the shader.</summary>
        public Material(Shader shader)
        {
            materialShader = shader;
            name = shader != null ? shader.name : "";
        }

        /// <summary>A copy of the source material (shader, name and colour).</summary>
        public Material(Material source)
        {
            materialShader = source.materialShader;
            mainColor = source.mainColor;
            name = source.name;
        }

        /// <summary>The main colour ("_Color").</summary>
        public Color color
        {
            get { return mainColor; }
            set { mainColor = value; }
        }

        internal bool IsInstanceOf(Renderer renderer)
        {
            return ReferenceEquals(instanceOwner, renderer);
        }

        /// <summary>The per-renderer copy that Renderer.material hands out, named "X (Instance)".</summary>
        internal Material InstanceFor(Renderer renderer)
        {
            Material copy = new Material(this);
            copy.name = name + " (Instance)";
            copy.instanceOwner = renderer;
            return copy;
        }
    }
}
