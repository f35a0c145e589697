// Stand-in for Unity's Shader: a named shader; Find gives the one shader of that name.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine
{
    /// <summary>Shaders are only names here; nothing is compiled or drawn.</summary>
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();

        private Shader()
        {
        }

        /// <summary>The shader with this name (the same object for the same name).</summary>
        public static Shader Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            Shader shader;
            if (!byName.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                byName[name] = shader;
            }
            return shader;
        }
    }
}
