using System;
using System.Collections.Generic;
using CYVELIA.LORROLIO;
using CYVELIA.SVLib;

namespace CYVELIA.Imaging
{
    /// <summary>
    /// This class implements a simple container for CSVImages and provides a
    /// very basic image management.
    /// </summary>
    public class SVImageBuffer : IDisposable
    {
        /// <summary>
        /// Images keyed by name. The buffer owns and disposes every image it holds; a null value is
        /// allowed.
        /// </summary>
        protected Dictionary<string, CSVImage> m_aImages;

        

        public SVImageBuffer()
        {
            m_aImages = new Dictionary<string, CSVImage>();
        }

        /// <summary>
        /// The finalizer disposes the images as well, for the case where Dispose was never called.
        /// </summary>
        ~SVImageBuffer()
        {
            RemoveAll();
        }

        #region IDisposable Members

        /// <summary>
        /// Releases all the managed and unmanaged resources used by an instance of the
        /// SVImageBuffer class (implements IDisposable)
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);

            GC.SuppressFinalize(this);
            
        }

        #endregion

        /// <summary>
        /// Add a new image to buffer. This method adds a new image to buffer and registers it
        /// under specified name. Use this method to add images produced in the image processing chain.
        /// If you overwrite an existing image, the existing image will be automatically disposed.
        /// The method returns a reference to the new image. Though the buffer takes ownership of the image,
        /// another client can share it by simply obtaining the reference. To do this, you can either use
        /// the Item[] property or the AddRef method with refAllowed flag set.
        /// </summary>
        /// <param name="name">Image key under which the new image will be referenced via the buffer.</param>
        /// <param name="overwriteExisting">overwrite flag. If this flag evaluates to false and an existing
        /// image is overwritten, an exception will be thrown.</param>
        /// <returns>reference to the new image</returns>
        public CSVImage AddNew(string name, bool overwriteExisting)
        {
            Add(name, new CSVImage(), overwriteExisting);
            // The stored image is returned, so the caller shares it with the buffer and must not
            // dispose it.
            return m_aImages[name];
        }

        /// <summary>
        /// Add an existing image by reference. This method adds an exising image to the buffer and registers it
        /// under specified name. The buffer takes ownership of the new image and must not
        /// be accessed or altered (e.g. disposed) by the caller.
        /// </summary>
        /// <param name="name">Image key under which the new image will be referenced via the buffer.</param>
        /// <param name="image">image to be added to the buffer.</param>
        /// <param name="overwriteExisting">overwrite flag. If this flag evaluates to false and an existing
        /// image is overwritten, an exception will be thrown.</param>
        public void AddRef(string name, ref CSVImage image, bool overwriteExisting)
        {
            Add(name, image, overwriteExisting);
            // The caller's reference is cleared so that ownership clearly passes to the buffer.
            image = null;
        }

        /// <summary>
        /// Add an existing image. This method adds a copy of the passed image to the buffer and registers it
        /// under specified name. The caller must manage the memory allocated by the image and thus is allowed to alter it.
        /// </summary>
        /// <param name="name">Image key under which the new image will be referenced via the buffer.</param>
        /// <param name="image">image to be added to the buffer.</param>
        /// <param name="overwriteExisting">overwrite flag. If this flag evaluates to false and an existing
        /// image is overwritten, an exception will be thrown.</param>
        public void Add(string name, CSVImage image, bool overwriteExisting) 
        {
            // Replacing an image disposes the old one first. Without overwriteExisting, a
            // duplicate name throws, and the buffer is left unchanged.
            if (m_aImages.ContainsKey(name))
            {
                if (!overwriteExisting)
                    throw new Exception("Name already defined");
                else
                {
                    if (m_aImages[name] != null)
                    {
                        IDisposable disposable = m_aImages[name] as IDisposable;
                        if (disposable != null)
                            disposable.Dispose();
                    }
                    m_aImages[name] = null;
                    m_aImages[name] = image;
                }

            }
            else
            {
                m_aImages.Add(name, image);
            }
        }

        /// <summary>
        /// Adds an existing image, replacing (and disposing) an image of the same name.
        /// </summary>
        public void Add(string name, CSVImage image)
        {
            Add(name, image, true);
        }

        /// <summary>
        /// Removes a single image from buffer.
        /// </summary>
        /// <param name="name">name of image</param>
        public void Remove(string name)
        {
            if (m_aImages.ContainsKey(name))
            {
                if (m_aImages[name] != null)
                {
                    IDisposable disposable = m_aImages[name] as IDisposable;
                    if (disposable != null)
                        disposable.Dispose();
                }
                m_aImages[name] = null;
                m_aImages.Remove(name);
            }
        }

        /// <summary>
        /// Clears the image buffer. Each image added to the buffer will be disposed.
        /// </summary>
        public void RemoveAll()
        {
            // For each image, waits while the write-sharing flag is set: at most 5 tries of 50 ms
            // each, then the image is disposed anyway.
            foreach (CSVImage image in m_aImages.Values)
            {
                if (image != null && image.GetHandle() > 0) // an image disposed elsewhere has no handle left
                {
#pragma warning disable 168
                    try
                    {
#pragma warning restore 168
                        // SVException from the wait or disposal is swallowed, so one failing image
                        // does not stop the rest from being released.
                        int i = 0;
                        while (i != 5)
                        {
                            if (image.GetWriteSharingFlag() != VariantBool.VariantTrue)
                            {
                                break;
                            }
                            System.Threading.Thread.Sleep(0x0032);
                            i++;
                        }
                        image.CanDestroy();
                        ((IDisposable)image).Dispose();
#pragma warning disable 168
                    }
                    catch (SVException ex)
                    {
                    }
#pragma warning restore 168
                }
            }
            // The dictionary is cleared only after every image has been disposed.
            this.m_aImages.Clear();
        }

        public bool Contains(string name)
        {
            return m_aImages.ContainsKey(name);
        }

        public string[] Names
        {
            get
            {
                Dictionary<string, CSVImage>.KeyCollection k = m_aImages.Keys;
                string[] res = new string[k.Count];
                int i = 0;
                foreach (string name in k)
                {
                    res[i] = name;
                    i++;
                }
                return res;
            }
        }

        /// <summary>
        /// Gets a reference to the image under specified key.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public CSVImage this[string index]
        {
            get
            {
                // Throws KeyNotFoundException for an unknown name; check with Contains first.
                return m_aImages[index];
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Dispose is also reached from the finalizer. Both branches release the images the same
        /// way.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // dispose managed objects
                RemoveAll();
            }
            else //we are in the destructor...
            {
                // dispose unmanaged resources
                RemoveAll();
            }
        }
        #endregion
    }
}
