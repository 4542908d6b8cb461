// Stand-in for the Unity engine's WWW, WWWForm and Texture2D (UnityEngine): real HTTP, and JPEG through
// StbImageSharp and StbImageWriteSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum TextureFormat { RGB24, RGBA32, ARGB32 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
        /// <summary>
        /// Does nothing, because pixels set here are read back directly, while Unity's Apply
        /// uploads them to the graphics card.
        /// </summary>
        public void Apply() { }

        // Pixels run from the bottom row up, as in the engine; image files run from the top row down.
        public byte[] EncodeToJPG(int quality = 75)
        {
            var data = new byte[width * height * 3];
            for (int i = 0; i < pixels.Length; i++)
            {
                Color c = pixels[(height - 1 - i / width) * width + i % width];
                data[i * 3] = (byte)(c.r * 255);
                data[i * 3 + 1] = (byte)(c.g * 255);
                data[i * 3 + 2] = (byte)(c.b * 255);
            }
            var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WriteJpg(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, quality);
            return stream.ToArray();
        }

        /// <summary>The picture in an image file's bytes, or null when they are no image.</summary>
        internal static Texture2D Decode(byte[] bytes)
        {
            StbImageSharp.ImageResult image;
            try { image = StbImageSharp.ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return null; }
            var texture = new Texture2D(image.Width, image.Height);
            for (int i = 0; i < texture.pixels.Length; i++)
            {
                int at = ((image.Height - 1 - i / image.Width) * image.Width + i % image.Width) * 4;
                texture.pixels[i] = new Color(image.Data[at] / 255f, image.Data[at + 1] / 255f, image.Data[at + 2] / 255f, image.Data[at + 3] / 255f);
            }
            return texture;
        }
    }

    public class WWWForm
    {
        List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        List<(string field, byte[] data, string fileName)> files = new List<(string, byte[], string)>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int value) => AddField(fieldName, value.ToString());
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => files.Add((fieldName, contents, fileName));

        internal HttpContent Content()
        {
            if (files.Count == 0) return new FormUrlEncodedContent(fields);
            var multipart = new MultipartFormDataContent();
            foreach (var field in fields) multipart.Add(new StringContent(field.Value), field.Key);
            foreach (var file in files) multipart.Add(new ByteArrayContent(file.data), file.field, file.fileName);
            return multipart;
        }
    }

    /// <summary>A GET, or a POST of a form; done once the answer or the failure is in.</summary>
    public class WWW : IDisposable
    {
        static HttpClient client = new HttpClient();
        volatile bool done;
        byte[] body = new byte[0];
        string failure;
        Texture2D decoded;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form) { Fetch(url, form); }

        async void Fetch(string url, WWWForm form)
        {
            try
            {
                HttpResponseMessage response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, form.Content());
                body = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode) failure = $"{(int)response.StatusCode} {response.ReasonPhrase}";
            }
            catch (Exception e) { failure = e.Message; }
            done = true;
        }

        public bool isDone => done;
        public string error => done ? failure : null;
        public string text => done ? Encoding.UTF8.GetString(body) : "";
        public Texture2D texture => done ? decoded ??= Texture2D.Decode(body) : null;
        /// <summary>
        /// Does nothing, so an unfinished request keeps running, whereas Unity's Dispose aborts it.
        /// </summary>
        public void Dispose() { }
    }
}
