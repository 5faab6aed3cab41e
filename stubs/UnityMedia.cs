// Stand-in for Unity's textures, sprites, WWW, animation, audio, physics components and UI
// (UnityEngine.UI Text, Image, Button, Toggle). Nothing is drawn, played or simulated: each keeps
// its state so that the player can show it; AudioSource.Play logs the sound.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Reads a PNG's size from its header; false, and the texture unchanged, for other data.</summary>
        public bool LoadImage(byte[] data)
        {
            byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            // JPEG data fails here even though Unity's LoadImage decodes JPEG too, and no pixels
            // are kept even for a PNG.
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(signature))
                return false;
            width = BigEndian(data, 16);
            height = BigEndian(data, 20);
            return true;
        }

        /// <summary>A real PNG of the texture's size; the pixels are blank (transparent).</summary>
        public byte[] EncodeToPNG()
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            WriteBigEndian(header, 0, width);
            WriteBigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
                zlib.Write(new byte[(width * 4 + 1) * height]);
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static int BigEndian(byte[] data, int at) { return data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3]; }

        static void WriteBigEndian(byte[] data, int at, int value)
        {
            for (int i = 0; i < 4; i++)
                data[at + i] = (byte)(value >> (24 - 8 * i));
        }

        static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var word = new byte[4];
            WriteBigEndian(word, 0, data.Length);
            png.Write(word);
            png.Write(body);
            WriteBigEndian(word, 0, (int)~crc);
            png.Write(word);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The pivot argument is not kept, while a Unity sprite stores it.
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }
    }

    /// <summary>A real HTTP GET; UNITY_WWW_HOSTS ("host=http://127.0.0.1:port;...") sends a named host to this machine.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task task;
        byte[] body;
        Texture2D tex;

        public string text { get; private set; }
        public string error { get; private set; }

        public WWW(string url)
        {
            foreach (string pair in (Environment.GetEnvironmentVariable("UNITY_WWW_HOSTS") ?? "").Split(';'))
            {
                string[] parts = pair.Split('=', 2);
                string host = "://" + parts[0] + "/";
                if (parts.Length == 2 && url.Contains(host))
                    url = parts[1].TrimEnd('/') + "/" + url.Substring(url.IndexOf(host) + host.Length);
            }
            task = Fetch(url);
        }

        async Task Fetch(string url)
        {
            try
            {
                HttpResponseMessage answer = await http.GetAsync(url);
                body = await answer.Content.ReadAsByteArrayAsync();
                text = System.Text.Encoding.UTF8.GetString(body);
                if (!answer.IsSuccessStatusCode)
                    error = (int)answer.StatusCode + " " + answer.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
                text = "";
            }
        }

        internal void Wait() { task.Wait(); }

        /// <summary>Drops the downloaded body.</summary>
        public void Dispose() { body = null; }

        public Texture2D texture
        {
            get
            {
                if (tex is null)
                {
                    tex = new Texture2D(8, 8);
                    tex.LoadImage(body);
                }
                return tex;
            }
        }
    }

    public class Animator : Behaviour
    {
        public string state = "";
        public void Play(string stateName) { state = stateName; }
    }

    public class AudioSource : Behaviour
    {
        public void Play() { Engine.Print("sound: " + name); }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool sleeping;
        public void Sleep() { sleeping = true; }
        public void WakeUp() { sleeping = false; }
    }

    public class Collider : Component { }

    public class Collision { }

    public class Renderer : Component
    {
        public bool enabled = true;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        string value = "";

        /// <summary>Setting the text of a destroyed Text throws, as in Unity.</summary>
        public string text
        {
            get { return value; }
            set
            {
                if (IsDead)
                    throw new NullReferenceException("A destroyed Text (" + name + ") was set");
                this.value = value;
            }
        }
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        /// <summary>The On Click list as a saved scene holds it: "Type.Method" for each call.</summary>
        public string[] onClick = new string[0];
    }

    public class Toggle : Behaviour
    {
        /// <summary>
        /// A plain field, so setting it fires no onValueChanged event the way Unity's Toggle does.
        /// </summary>
        public bool isOn;
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Imported by MyVKLeaderboard; none of its members are used.</summary>
    public class UnityWebRequest { }
}

namespace DG.Tweening
{
    /// <summary>Stand-in for DOTween, imported by Control; none of its members are used.</summary>
    public static class DOTween { }
}
