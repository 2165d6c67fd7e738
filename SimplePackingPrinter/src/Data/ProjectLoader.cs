/*
 * Loads the project from a fixed XML path, then writes each image label item's base64 data to a
 * PNG file, installs it with LibImage and stores that path on the item. The images and cache
 * directories are emptied first. The callback gets 0 and 50 for the XML step, then equal steps
 * over the remaining half. An item whose image fails is logged and removed from its label, and
 * loading goes on.
 */
using BSLogs;
using Common;
using Common.Label;
using System;
using System.IO;
using System.Linq;

namespace SimplePackingPrinter.Data
{
    public static class ProjectLoader
    {
        private static void RecreateDirectory(string dir)
        {
            if(Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }

            Directory.CreateDirectory(dir);
        }

        public static Project LoadProject(Action<int, string> progressCallback)
        {
            progressCallback(0, "Загрузка проекта...");

            Project project = new Project();
            project.Load("/home/user/.sp/project.xml");

            progressCallback(50, "Загрузка проекта...");

            RecreateDirectory("/home/user/.sp/images");
            RecreateDirectory("/home/user/.sp/cache");

            int itemsCount = project.Labels.SelectMany(x => x.Items.OfType<ImageLabelItem>()).Count();
            if (itemsCount == 0)
            {
                return project;
            }

            int currentItem = 0;
            // Integer division: with 3 items partLength is 16, so progress reads 50, 66, 82. Above
            // 50 items it is 0 and progress stays at 50. The early return above keeps itemsCount
            // from being zero here.
            int partLength = 50 / itemsCount;
            foreach (Common.Label.LabelTemplate label in project.Labels)
            {
                // ToArray copies the items first, so removing a failed item in the catch does not
                // change the collection being enumerated.
                foreach (ImageLabelItem item in label.Items.OfType<ImageLabelItem>().ToArray())
                {
                    progressCallback(50 + currentItem * partLength, "Обработка изображений...");

                    string imageFileName = Path.Combine("/home/user/.sp/images", string.Format("img{0}.png", ++currentItem));
                    try
                    {
                        byte[] data = Convert.FromBase64String(item.ImageBase64);
                        using (FileStream f = File.Create(imageFileName))
                        {
                            f.Write(data, 0, data.Length);
                        }

                        LibImage.InstallImage(imageFileName);
                        item.ImageFileName = imageFileName;
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("Can't load " + item.Name + " in template " + label.Name, ex);
                        label.Items.Remove(item);
                    }

                }
            }

            return project;
        }
    }
}
