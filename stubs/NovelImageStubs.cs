// Stand-in for the host's image viewers: image objects, scout image controllers with their
// SPECT and CT scan scopes. Nothing is drawn.
using System.Collections.Generic;
using NovelImageInterface;

namespace NovelImageObjectNS
{
    public class NovelImageObject
    {
        public enum ImageMemoryMode { Original, OriginalHiRes }

        public ImageMemoryMode ImageObjectMemoryMode { get; set; }
    }

    public class NovelInstance : NovelImageObject
    {
        private System.Array pixels = new ushort[0];

        public NovelInstance(string uid, object source)
        {
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public double[] PixelSpacing { get; private set; }

        public T[] GetPixelData<T>()
        {
            return (T[])pixels;
        }

        public void CreateImage<T>(int width, int height, int bitsAllocated, int bitsStored, int highBit, bool isUnsigned,
            T[] pixelData, double[] pixelSpacing, object lut, object overlay, int frames, int frameIndex)
        {
            Width = width;
            Height = height;
            pixels = (T[])pixelData.Clone();
            PixelSpacing = pixelSpacing;
        }
    }
}

namespace NovelImageControllerNS
{
    public class NovelImageController : INovelGeneralImageController
    {
        protected object drawingObject;

        public object GetDrawingObject()
        {
            return drawingObject;
        }
    }
}

namespace NovelSPECTScanImageControllerNS
{
    using NovelImageObjectNS;

    /// <summary>A scout image with one SPECT scan scope and CT scan scopes, each keyed by its tag.</summary>
    public class NovelSPECTScanImageController : NovelImageControllerNS.NovelImageController
    {
        private readonly List<object> ctScopeTags = new List<object>();
        private readonly Dictionary<object, double[]> ctScopes = new Dictionary<object, double[]>();

        public NovelSPECTScanImageController(NovelInstance image)
        {
            drawingObject = image;
        }

        /// <summary>No SPECT scope is drawn on a stand-in scout.</summary>
        public int SPECTScanScopeCount => 0;

        public int CTScanScopeCount => ctScopeTags.Count;

        public void GetSPECTScanScopeInBedScale(ref double start, ref double end)
        {
        }

        public object GetCTScanScopeTag(int index)
        {
            return ctScopeTags[index];
        }

        public void GetCTScanScopeInBedScaleByTag(object tag, ref double start, ref double end)
        {
            if (tag != null && ctScopes.TryGetValue(tag, out double[] scope))
            {
                start = scope[0];
                end = scope[1];
            }
        }

        public void SetCTScanScopeInBedScaleByTag(object tag, double start, double end)
        {
            if (tag == null)
            {
                return;
            }
            if (!ctScopes.ContainsKey(tag))
            {
                ctScopeTags.Add(tag);
            }
            ctScopes[tag] = new[] { start, end };
        }

        public void RemoveAllCTScanScope()
        {
            ctScopeTags.Clear();
            ctScopes.Clear();
        }
    }
}
