/*
 * Caches one material per shader name, builds it from Shader.Find on the first request, and
 * destroys every cached material on Dispose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.PostProcessing
{
    public sealed class MaterialFactory : IDisposable
    {
        private Dictionary<string, Material> m_Materials;

        public MaterialFactory ()
        {
            m_Materials = new Dictionary<string, Material>();
        }

        public Material Get (string shaderName)
        {
            Material material;

            if (!m_Materials.TryGetValue(shaderName, out material))
            {
                var shader = Shader.Find(shaderName);

                // A missing shader throws before anything is cached, so later calls retry the
                // lookup.
                if (shader == null)
                    throw new ArgumentException(string.Format("Shader not found ({0})", shaderName));

                material = new Material(shader)
                {
                    name = string.Format("PostFX - {0}", shaderName.Substring(shaderName.LastIndexOf("/") + 1)),
                    hideFlags = HideFlags.DontSave
                };

                m_Materials.Add(shaderName, material);
            }

            return material;
        }

        public void Dispose ()
        {
            foreach (var material in m_Materials)
                GraphicsUtils.Destroy(material.Value);

            // Clearing the cache lets Get build fresh materials if it is called after Dispose.
            m_Materials.Clear();
        }
    }
}
