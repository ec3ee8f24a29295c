/*
 * Stores a group of channel images as numbered TIFF files in one folder and reads them back by a
 * shared base name. The folder is created in the constructor. Save, Load and the Check methods
 * catch every exception, log it and report failure through a false result or a partial list, so
 * callers never see a throw. CheckBeforeSave tests that the folder is empty, and Check tests that
 * one base name's files fill it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CYVELIA.LORROLIO;
using CYVELIA.Lib.Logging;
namespace CYVELIA.SVReader
{
    public class MultiChannelImageFromDisk
    {
        private readonly string _folderPath;

        public MultiChannelImageFromDisk(string folderPath)
        {
            _folderPath = folderPath;

            try
            {
                // A failure here is only logged, so later calls on a folder that does not exist
                // fail inside their own try blocks.
                Directory.CreateDirectory(_folderPath);
            }
            catch (Exception ex)
            {
                SVLogger.Error("MultiChannelImageFromDisk::ctor:", ex);
            }     
        }

        public bool Save(IEnumerable<CSVImage> images, string baseName)
        {
            bool success = false;
           
            try
            {
                int fileNr = 1;
                foreach (var image in images)
                {
                    // Names files baseName_01.tif, baseName_02.tif and so on, in the order the
                    // images are enumerated; past 99 the number simply gets a third digit.
                    var path = Path.Combine(_folderPath, string.Format("{1}_{0,0:D2}.tif", fileNr, baseName));
                    image.SaveToFile(path, eSVImageFileFormat.TIFF);
                    fileNr++;
                }
                // Reached only if every image was written; when an image fails, the files already
                // written stay on disk and the method returns false.
                success = true;
            }
            catch (Exception ex)
            {
                SVLogger.Error("MultiChannelImageFromDisk::Save:", ex);
            }
            return success;
        }

        public bool Save(IEnumerable<CSVImage> images)
        {
            // Uses a new GUID as the base name, so the caller cannot load this group by name later
            // without listing the folder.
            return Save(images, Guid.NewGuid().ToString());
        }

        public IEnumerable<CSVImage> Load(string baseName)
        {
            List<CSVImage> images = new List<CSVImage>();
            try
            {
                var directory = new DirectoryInfo(_folderPath);
         
                // The pattern baseName_*.tif matches the names Save writes; with "*" as the base
                // name, it matches every file with an underscore and a .tif extension.
                var result = directory.EnumerateFiles(baseName+"_*.tif");

                foreach (var fileInfo in result)
                {
                    var img = CSVImageFactory.Create();
                    img.Create(fileInfo.FullName);
               
                    images.Add(img);
                }
            }
            catch (Exception ex)
            {
                SVLogger.Error("MultiChannelImageFromDisk::Load:", ex);
            }
            // After an exception, returns the images loaded before the failure rather than an
            // empty list.
            return images;
        }

        public IEnumerable<CSVImage> Load()
        {
            return Load("*");
        }

        public bool Check(string baseName)
        {
            try
            {
                var directory = new DirectoryInfo(_folderPath);
                var files = directory.EnumerateFiles(baseName+"_*.tif");
                var allFiles = directory.EnumerateFiles("*");

                int filesCount = files.Count();
                int filesAvailable = allFiles.Count();

                // Fails when no file matches, or when matching files are fewer than all files
                // minus one, so one extra file is tolerated: with 5 files, 4 matches pass and 3 do
                // not.
                if (filesCount == 0 || filesCount < filesAvailable-1)
                        return false;
            }
            catch (Exception ex)
            {
                SVLogger.Error("MultiChannelImageFromDisk::Check:", ex);
                return false;
            }
            return true;
        }
        public bool Check()
        {
            return Check("*");
        }
        public bool CheckBeforeSave()
        {
            try
            {
                var directory = new DirectoryInfo(_folderPath);
                //check empty
                int emptyDirFiles = directory.EnumerateDirectories().Count() + directory.EnumerateFiles("*").Count();

                if (emptyDirFiles > 0)
                    return false;
            }
            catch (Exception ex)
            {
                SVLogger.Error("Exception", ex);
                return false;
            }
            return true;
        }
    }
}
