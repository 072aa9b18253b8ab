/*
 * Exports the user's SQLite database as a zip file and hands it to a share chooser. The steps run
 * in this order: check storage permission, delete any earlier export folder, copy the database
 * file into a temporary folder, and zip that copy into a new export folder under a date-stamped
 * name. It then starts an ACTION_SEND chooser with the zip's file URI and deletes the temporary
 * folder. Any failure is logged and returns false, and after a successful call the export folder
 * and its zip stay in place.
 */
using Android.Content;
using CalKj.Core;
using CalKj.Core.Extensions;
using CalKj.Core.Helpers;
using CalKj.Core.Resources;
using CalKj.Core.Services.Contracts;
using CalKj.Core.Utilities;
using CalKj.Droid.Services;
using Java.Util.Zip;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.IO;
using System.Threading.Tasks;
using Environment = System.Environment;

namespace CalKj.Droid.Services
{
    public class ExportService_Android : IExportService
    {
        private Context _context;
        /// <summary>
        /// Supplies the path of the user database to export.
        /// </summary>
        private readonly ISQLite _sqliteService;

        public ExportService_Android(
            Context context, 
            ISQLite sqliteService)
        {
            _context = context;
            _sqliteService = sqliteService;
        }

        public async Task<bool> ExportDatabase()
        {
            try
            {
                PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                // The user is asked only when storage is not already granted, and the result
                // replaces the status only if it contains an entry for storage.
                if (status != PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location);

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                    if (results.ContainsKey(Permission.Storage))
                        status = results[Permission.Storage];

                    // Unknown counts as allowed here, so only an explicit non-granted answer such
                    // as Denied stops the export.
                    if ((status != PermissionStatus.Granted) && (status != PermissionStatus.Unknown))
                        return false;
                }

                // Remove any already-exported DB files
                var exportPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "DbExport");
                try
                {
                    // The recursive delete clears zips left by earlier exports. If the folder does
                    // not exist yet, the exception is logged and not raised.
                    Directory.Delete(exportPath, true);
                }
                catch (Exception ex)
                {
                    Logging.Log(ex, LogLevel.Error, false);
                }

                // Create a new export file path

                var dbPath = _sqliteService.UserDatabasePath;

                var copyPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "DbExportTemp");
                // The copy keeps the database's own file name, which becomes the entry name inside
                // the zip.
                var copyFilepath = Path.Combine(copyPath, Path.GetFileName(dbPath));

                // If the database file does not exist, nothing is copied, and the zip step below
                // throws on the missing copy, so the method returns false.
                if (File.Exists(dbPath))
                {
                    if (File.Exists(copyFilepath))
                    {
                        File.Delete(copyFilepath);
                    }

                    Directory.CreateDirectory(copyPath);

                    // Copy over file to zip
                    File.Copy(dbPath, copyFilepath, true);
                }


                // The name comes from a format string filled with the current date and time, so
                // exports made at different moments get different names.
                var zipFileName = Constants.ExportedDatabaseZipFileName.FormatWith(DateUtils.CurrentDateTime());

                Directory.CreateDirectory(exportPath);
                var zipFilePath = Path.Combine(exportPath, zipFileName);
                // A zip with the same name is replaced, although the folder delete above has
                // usually removed it already.
                if (File.Exists(zipFilePath))
                {
                    File.Delete(zipFilePath);
                }

                // The temporary copy is zipped, not the database file at its own path.
                ZipFile(zipFilePath, copyFilepath);

                // Create a chooser for the type of Activity we want to do upon selecting a file
                var chooserIntent = Intent.CreateChooser(new Intent(Intent.ActionSend)
                    .SetType(Constants.ZipMimeType)
                    .PutExtra(Intent.ExtraStream, Android.Net.Uri.FromFile(new Java.IO.File(zipFilePath))),
                    $"{AppText.Send}");

                // StartActivity returns once the chooser has been launched, and the zip is not
                // deleted, so the receiving app can still read it after this method ends.
                _context.StartActivity(chooserIntent);

                try
                {
                    // Only the temporary copy folder is removed, because the zip already holds its
                    // content.
                    Directory.Delete(copyPath, true);
                }
                catch (Exception ex)
                {
                    Logging.Log(ex, LogLevel.Error, false);
                }

                return true;
            }
            catch (Exception ex)
            {
                Logging.LogError(ex);
                return false;
            }
        }

        /// <summary>
        /// Writes each listed file into a new zip at fullZipFileName, overwriting any file already
        /// there. Each entry takes only the file name, without its folder, and each file is read
        /// fully into memory before it is written.
        /// </summary>
        public void ZipFile(string fullZipFileName, params string[] fullFileName)
        {
            using (FileStream f = new FileStream(fullZipFileName, FileMode.Create, FileAccess.ReadWrite))
            {
                using (ZipOutputStream zs = new ZipOutputStream(f))
                {
                    foreach (string file in fullFileName)
                    {
                        string filename = Path.GetFileName(file);
                        ZipEntry entry = new ZipEntry(filename);
                        zs.PutNextEntry(entry);

                        byte[] bytes = File.ReadAllBytes(file);
                        zs.Write(bytes);
                        zs.CloseEntry();
                    }
                    // Closing the zip stream finishes the archive before the underlying file
                    // stream is closed.
                    zs.Close();
                }
                f.Close();
            }

        }

    }
}
