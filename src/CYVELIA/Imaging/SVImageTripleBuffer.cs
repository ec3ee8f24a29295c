/*
 * Keeps three reusable CSVImage slots so that a producer can fill one while a consumer holds
 * another, and neither sees the other's half-finished work. Each slot carries a status, an image
 * id and a timestamp. A producer claims the oldest READY slot with GetFreeBuffer, fills its image,
 * and then publishes it with BufferUpdated or abandons it with DiscardUpdate; Update does all
 * three steps in one call. A consumer calls GetImage with an id, which gives back its previous
 * slot and holds the matching one as IN_READ so it cannot be reused. All status changes happen
 * inside a lock on m_sync, and since C# lock is reentrant, Update can call the other locking
 * methods while it holds the lock.
 */
using CYVELIA.LORROLIO;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

namespace CYVELIA.Imaging
{
    public class SVImageTripleBuffer : IDisposable
    {
        /// <summary>
        /// READY means free or holding a published image, IN_UPDATE means claimed by a producer,
        /// and IN_READ means held by the consumer; the enum's zero value is IN_READ, so BufferItem
        /// sets READY explicitly.
        /// </summary>
        private enum eItemStatus
        {
            READY = 2,
            IN_UPDATE = 1,
            IN_READ = 0
        }

        /// <summary>
        /// One slot; its CSVImage is created once and then refilled or emptied in place, never
        /// replaced.
        /// </summary>
        private class BufferItem
        {
            private SVImageTripleBuffer.eItemStatus m_status;

            private CSVImage m_img;

            /// <summary>
            /// -1 means no id: set at construction and by DiscardUpdate.
            /// </summary>
            private long m_imgId;

            /// <summary>
            /// DateTime ticks of the last publish; the 0 start value makes never-published slots
            /// the first choice of GetFreeBuffer.
            /// </summary>
            private long m_timeStamp;

            public long ImageId
            {
                get
                {
                    return this.m_imgId;
                }
                set
                {
                    this.m_imgId = value;
                }
            }

            public CSVImage Image
            {
                get
                {
                    return this.m_img;
                }
            }

            public SVImageTripleBuffer.eItemStatus Status
            {
                get
                {
                    return this.m_status;
                }
                set
                {
                    this.m_status = value;
                }
            }

            public long TimeStamp
            {
                get
                {
                    return this.m_timeStamp;
                }
                set
                {
                    this.m_timeStamp = value;
                }
            }

            public BufferItem(long imgId)
            {
                this.m_imgId = imgId;
                this.m_status = SVImageTripleBuffer.eItemStatus.READY;
                this.m_img = new CSVImage();
                this.m_timeStamp = 0;
            }
        }

        /// <summary>
        /// Used only as the lock target by the public methods.
        /// </summary>
        private WaitHandle m_sync;

        /// <summary>
        /// Exactly three slots, created in the constructor; CleanupImages, DiscardUpdate and
        /// FindLockedImage index 0 to 2 directly and depend on that count.
        /// </summary>
        private SVImageTripleBuffer.BufferItem[] m_tripleBuffer;

        [SecuritySafeCritical]
        [HandleProcessCorruptedStateExceptions]
        ~SVImageTripleBuffer()
        {
            this.Dispose(false);
        }

        private void Cleanup()
        {
            this.CleanupImages();
        }

        /// <summary>
        /// Disposes each slot's image if CSVImage implements IDisposable; the slot objects
        /// themselves stay in the array.
        /// </summary>
        private void CleanupImages()
        {
            IDisposable disposable = this.m_tripleBuffer[0].Image as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            IDisposable disposable2 = this.m_tripleBuffer[1].Image as IDisposable;
            if (disposable2 != null)
            {
                disposable2.Dispose();
            }
            IDisposable disposable3 = this.m_tripleBuffer[2].Image as IDisposable;
            if (disposable3 != null)
            {
                disposable3.Dispose();
            }
        }

        /// <summary>
        /// Claiming, filling and publishing all happen under one lock, so GetImage never sees the
        /// slot between steps.
        /// </summary>
        [SecuritySafeCritical]
        public void Update(long newImageId, CSVImage newImg)
        {
            lock (this.m_sync as object)
            {
                CSVImage freeBuffer = this.GetFreeBuffer(newImageId);
                if (newImg != null)
                {
                    freeBuffer.Create(newImg);
                }
                else
                {
                    // A null image still gets published, as an empty slot; GetImage reports an
                    // empty slot as null.
                    freeBuffer.Empty();
                }
                this.BufferUpdated(newImageId);
            }
        }

        /// <summary>
        /// Picks the READY slot with the smallest timestamp, i.e. the least recently published.
        /// Example: timestamps 0, 500 and 700 pick the slot with 0; with two zeros the strict
        /// comparison keeps the lower index. The caller must then fill the returned image and call
        /// BufferUpdated with the same id, or call DiscardUpdate.
        /// </summary>
        [SecuritySafeCritical]
        public CSVImage GetFreeBuffer(long newImageId)
        {
            CSVImage result;
            lock (this.m_sync as object)
            {
                // long.MaxValue as the starting minimum, so that any READY slot's timestamp beats
                // it.
                long num = 9223372036854775807L;
                int num2 = -1;
                for (int i = 0; i < this.m_tripleBuffer.Length; i++)
                {
                    SVImageTripleBuffer.BufferItem bufferItem = this.m_tripleBuffer[i];
                    if (bufferItem.Status == SVImageTripleBuffer.eItemStatus.READY && bufferItem.TimeStamp < num)
                    {
                        num2 = i;
                        num = bufferItem.TimeStamp;
                    }
                }
                // Reached only when no slot is READY, e.g. two slots IN_UPDATE and one IN_READ.
                if (num2 == -1)
                {
                    throw new Exception("No free buffer");
                }
                this.m_tripleBuffer[num2].Status = SVImageTripleBuffer.eItemStatus.IN_UPDATE;
                // The id is set now, but GetImage skips IN_UPDATE slots, so a reader asking for
                // this id gets nothing until it is published.
                this.m_tripleBuffer[num2].ImageId = newImageId;
                result = this.m_tripleBuffer[num2].Image;
            }
            return result;
        }

        /// <summary>
        /// Every slot carrying this id becomes READY and is stamped with the current time, making
        /// it the newest; a slot the reader holds under the same id stays with the reader.
        /// </summary>
        [SecuritySafeCritical]
        public void BufferUpdated(long imageId)
        {
            lock (this.m_sync as object)
            {
                for (int i = 0; i < this.m_tripleBuffer.Length; i++)
                {
                    SVImageTripleBuffer.BufferItem bufferItem = this.m_tripleBuffer[i];
                    if (bufferItem.ImageId == imageId && bufferItem.Status != SVImageTripleBuffer.eItemStatus.IN_READ)
                    {
                        bufferItem.Status = SVImageTripleBuffer.eItemStatus.READY;
                        // The fresh timestamp makes this the newest slot, which puts it last in
                        // line for reuse by GetFreeBuffer.
                        DateTime now = DateTime.Now;
                        this.m_tripleBuffer[i].TimeStamp = now.Ticks;
                    }
                }
            }
        }

        /// <summary>
        /// Releases only the lowest-index IN_UPDATE slot; its timestamp is unchanged and it loses
        /// the id set by GetFreeBuffer, so GetImage does not return its partly written image.
        /// </summary>
        [SecuritySafeCritical]
        public void DiscardUpdate()
        {
            lock (this.m_sync as object)
            {
                SVImageTripleBuffer.BufferItem bufferItem = this.m_tripleBuffer[0];
                if (bufferItem.Status == SVImageTripleBuffer.eItemStatus.IN_UPDATE)
                {
                    bufferItem.Status = SVImageTripleBuffer.eItemStatus.READY;
                    bufferItem.ImageId = -1L;
                }
                else
                {
                    SVImageTripleBuffer.BufferItem bufferItem2 = this.m_tripleBuffer[1];
                    if (bufferItem2.Status == SVImageTripleBuffer.eItemStatus.IN_UPDATE)
                    {
                        bufferItem2.Status = SVImageTripleBuffer.eItemStatus.READY;
                        bufferItem2.ImageId = -1L;
                    }
                    else
                    {
                        SVImageTripleBuffer.BufferItem bufferItem3 = this.m_tripleBuffer[2];
                        if (bufferItem3.Status == SVImageTripleBuffer.eItemStatus.IN_UPDATE)
                        {
                            bufferItem3.Status = SVImageTripleBuffer.eItemStatus.READY;
                            bufferItem3.ImageId = -1L;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If several unclaimed slots have the id, the loop keeps overwriting num, so the highest
        /// index wins. An id of -1 matches slots that were never used or were discarded. The image
        /// is returned by reference and belongs to the caller only until the next GetImage call.
        /// </summary>
        [SecuritySafeCritical]
        public CSVImage GetImage(long imageId)
        {
            CSVImage cSVImage = null;
            lock (this.m_sync as object)
            {
                int num = -1;
                for (int i = 0; i < this.m_tripleBuffer.Length; i++)
                {
                    SVImageTripleBuffer.BufferItem bufferItem = this.m_tripleBuffer[i];
                    if (bufferItem.Status != SVImageTripleBuffer.eItemStatus.IN_UPDATE)
                    {
                        // Releases the previously held slot on every call, even when no slot
                        // matches, so the caller must have finished with the image it got last
                        // time.
                        if (bufferItem.Status == SVImageTripleBuffer.eItemStatus.IN_READ)
                        {
                            bufferItem.Status = SVImageTripleBuffer.eItemStatus.READY;
                        }
                        if (this.m_tripleBuffer[i].ImageId == imageId)
                        {
                            num = i;
                        }
                    }
                }
                if (num == -1)
                {
                    return cSVImage;
                }
                // IN_READ keeps GetFreeBuffer from handing this slot to a producer.
                this.m_tripleBuffer[num].Status = SVImageTripleBuffer.eItemStatus.IN_READ;
                cSVImage = this.m_tripleBuffer[num].Image;
            }
            // An empty image is reported as null, but its slot stays IN_READ until the next call.
            if (cSVImage != null && !cSVImage.IsEmpty())
            {
                return cSVImage;
            }
            return null;
        }

        /// <summary>
        /// Returns the image of the lowest-index IN_READ slot, or null if there is none; it takes
        /// no lock itself.
        /// </summary>
        private CSVImage FindLockedImage()
        {
            CSVImage result = null;
            SVImageTripleBuffer.BufferItem bufferItem = this.m_tripleBuffer[0];
            if (bufferItem.Status == SVImageTripleBuffer.eItemStatus.IN_READ)
            {
                result = bufferItem.Image;
            }
            else
            {
                SVImageTripleBuffer.BufferItem bufferItem2 = this.m_tripleBuffer[1];
                if (bufferItem2.Status == SVImageTripleBuffer.eItemStatus.IN_READ)
                {
                    result = bufferItem2.Image;
                }
                else
                {
                    SVImageTripleBuffer.BufferItem bufferItem3 = this.m_tripleBuffer[2];
                    if (bufferItem3.Status == SVImageTripleBuffer.eItemStatus.IN_READ)
                    {
                        result = bufferItem3.Image;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Both branches run Cleanup, so the slot images are disposed whether the call comes from
        /// Dispose() or the finalizer.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
        {
            if (!bDisposing)
            {
                this.Cleanup();
            }
            else
            {
                this.Cleanup();
            }
        }

        [SecuritySafeCritical]
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public SVImageTripleBuffer()
        {
            // The Mutex is created unowned and serves only as the object that lock statements
            // monitor.
            this.m_sync = new Mutex(false);
            this.m_tripleBuffer = new SVImageTripleBuffer.BufferItem[3];
            this.m_tripleBuffer[0] = new SVImageTripleBuffer.BufferItem(-1L);
            this.m_tripleBuffer[1] = new SVImageTripleBuffer.BufferItem(-1L);
            this.m_tripleBuffer[2] = new SVImageTripleBuffer.BufferItem(-1L);
        }
    }
}
