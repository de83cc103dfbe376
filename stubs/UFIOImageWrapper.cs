// Stand-in for the host application's image library wrapper (Cyrofen.GoldenGate.UFIOImageWrapper), which is
// not part of this project: System.Drawing does the resizing and saving.
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Cyrofen.GoldenGate.UFIOImageWrapper
{
    /// <summary>
    /// The formats an image can be saved in.
    /// </summary>
    public enum UFIOIMG_FILE_FORMAT
    {
        /// <summary>PNG.</summary>
        UFIOIMG_UT_PNG
    }

    /// <summary>
    /// The result of the last operation on an image.
    /// </summary>
    public enum UFIOIMG_ERR_CODE
    {
        /// <summary>The operation succeeded.</summary>
        UFIOIMG_ERR_NONE,
        /// <summary>The image could not be resized or saved.</summary>
        UFIOIMG_ERR_SAVE
    }

    /// <summary>
    /// Records the result of the last operation on an image.
    /// </summary>
    public class UFIOErrInfo
    {
        private UFIOIMG_ERR_CODE _lastErrCode = UFIOIMG_ERR_CODE.UFIOIMG_ERR_NONE;

        /// <summary>
        /// Gets the result of the last operation.
        /// </summary>
        /// <returns>The error code.</returns>
        public UFIOIMG_ERR_CODE GetLastErrCode()
        {
            return _lastErrCode;
        }

        /// <summary>
        /// Records the result of an operation.
        /// </summary>
        /// <param name="errCode">The error code.</param>
        internal void SetLastErrCode(UFIOIMG_ERR_CODE errCode)
        {
            _lastErrCode = errCode;
        }
    }

    /// <summary>
    /// An image file, loaded for resizing and saving.
    /// </summary>
    public class UFIOImageItem : IDisposable
    {
        private Image _image;
        private UFIOErrInfo _errInfo = new UFIOErrInfo();

        /// <summary>
        /// Loads the image of a file.
        /// </summary>
        /// <param name="path">The path of the file.</param>
        public UFIOImageItem(string path)
        {
            _image = Image.FromFile(path);
        }

        /// <summary>
        /// Gets the result of the last operation.
        /// </summary>
        public UFIOErrInfo ErrInfo
        {
            get { return _errInfo; }
        }

        /// <summary>
        /// Resizes the image to a width, keeping its aspect ratio, and saves it in a format.
        /// </summary>
        /// <param name="path">The path to save to.</param>
        /// <param name="width">The new width in pixels.</param>
        /// <param name="format">The format to save in.</param>
        /// <returns>False when the image could not be resized or saved; ErrInfo tells why.</returns>
        public bool ResizeImageAndSaveAs(string path, int width, UFIOIMG_FILE_FORMAT format)
        {
            try
            {
                int height = (int)Math.Round((double)_image.Height * width / _image.Width);
                using (Bitmap resized = new Bitmap(_image, width, height))
                {
                    // PNG is the only format.
                    resized.Save(path, ImageFormat.Png);
                }
                _errInfo.SetLastErrCode(UFIOIMG_ERR_CODE.UFIOIMG_ERR_NONE);
                return true;
            }
            catch (Exception)
            {
                _errInfo.SetLastErrCode(UFIOIMG_ERR_CODE.UFIOIMG_ERR_SAVE);
                return false;
            }
        }

        /// <summary>
        /// Releases the image and its file.
        /// </summary>
        public void Dispose()
        {
            _image.Dispose();
        }
    }
}
