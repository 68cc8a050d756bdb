// Stand-in for Unity's UnityEngine.Material and MaterialPropertyBlock: property values and keywords kept by property id; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        static readonly int colorId = Shader.PropertyToID("_Color");
        static readonly int mainTexId = Shader.PropertyToID("_MainTex");

        internal Shader shaderRef;
        internal ShaderProperties properties = new ShaderProperties();
        internal List<string> keywords = new List<string>();
        internal Renderer instanceOwner;
        bool instancing;

        Material()
        {
        }

        public Material(Material source)
        {
            if (source == null) return;
            shaderRef = source.shaderRef;
            properties = source.properties.Copy();
            keywords = new List<string>(source.keywords);
            instancing = source.instancing;
            name = source.name;
        }

        public Color color
        {
            get => GetColor(colorId);
            set => SetColor(colorId, value);
        }

        public Texture mainTexture
        {
            get => properties.Get<Texture>(mainTexId, null);
            set => properties.Set(mainTexId, value);
        }

        public bool enableInstancing
        {
            get => instancing;
            set => instancing = value;
        }

        public void SetFloat(string name, float value) => properties.Set(Shader.PropertyToID(name), value);
        public float GetFloat(string name) => properties.Get(Shader.PropertyToID(name), 0f);

        public void SetColor(string name, Color value) => properties.Set(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => properties.Set(nameID, value);
        public Color GetColor(string name) => properties.Get(Shader.PropertyToID(name), default(Color));
        public Color GetColor(int nameID) => properties.Get(nameID, default(Color));

        public void SetVector(string name, Vector4 value) => properties.Set(Shader.PropertyToID(name), value);

        public void SetMatrix(string name, Matrix4x4 value) => properties.Set(Shader.PropertyToID(name), value);

        public void EnableKeyword(string keyword)
        {
            if (!keywords.Contains(keyword)) keywords.Add(keyword);
        }

        // A renderer's own copy of a shared material (Renderer.material / materials).
        internal Material InstanceFor(Renderer owner)
        {
            Material copy = new Material(this) { name = name + " (Instance)" };
            copy.instanceOwner = owner;
            return copy;
        }
    }

    public sealed class MaterialPropertyBlock
    {
        internal ShaderProperties properties = new ShaderProperties();

        public void SetFloat(string name, float value) => properties.Set(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => properties.Set(nameID, value);
        public void SetInt(int nameID, int value) => properties.Set(nameID, (float)value);
        public void SetColor(string name, Color value) => properties.Set(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => properties.Set(nameID, value);
        public void SetVector(string name, Vector4 value) => properties.Set(Shader.PropertyToID(name), value);
        public void SetTexture(string name, Texture value) => properties.Set(Shader.PropertyToID(name), value);
        public void SetVectorArray(int nameID, Vector4[] values) => properties.Set(nameID, (Vector4[])values.Clone());
    }
}
