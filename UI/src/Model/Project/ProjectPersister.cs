/*
 * Static helpers that decide where projects, media and recorded samples are stored on disk, and
 * that read and write them. Projects are JSON files named by their id, each with a data directory
 * of the same name, and exports are zip archives that ImportProject can unpack. One shared flag,
 * set by DetermineWritablePaths, chooses between the user's documents and pictures folders and the
 * app's persistent data folder; it starts true, so paths computed before that call assume the user
 * folders. Most path getters also create their directory, and the JSON readers log and return null
 * instead of throwing.
 */
using Managers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using UnityEngine;

namespace Model.Project
{
    public static class PersisterUtilities
    {
        // filename extensions used by the application
        public const string ProjectExtension = ".proj";
        public const string ExportedProjectExtension = ".wedo";
        public const string UserClipExtension = ".json";
        public const string UserClipDataExtension = ".clipdata";

        public const string DefaultProjectName = "Default";
        public const string DefaultProjectStreamingAsset = "/Default.proj";

        /// <summary>
        /// Read by the save, media and document path getters; only DetermineWritablePaths changes
        /// it.
        /// </summary>
        private static bool userFoldersWritable = true;

        /// <summary>
        /// Returns the export extension without its dot, that is "wedo".
        /// </summary>
        public static string GetExportedProjectExt()
        {
            return ExportedProjectExtension.TrimStart('.');
        }

        // Default Project
        public static string GetDefaultProjectFilePath()
        {
            // On Android this returns the path of a copied file rather than a path inside the
            // streaming assets.
            return GetFileFromStreamingAssets(DefaultProjectStreamingAsset);
        }

        public static string GetDefaultExportDir()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        }

        // Default Project is located in StreamingAssets directory
        public static string GetDefaultProjectDataPath()
        {
            return Application.streamingAssetsPath + "/Default/";
        }

        /// <summary>
        /// The app's persistent data folder, used directly when the user folders are not writable.
        /// </summary>
        public static string V1_0_AND_V1_1_ApplicationProjectSavePath()
        {
            return Application.persistentDataPath + "/";
        }

        // Projects go to the user's documents folder, or to the app data folder when that is not writable
        public static string ApplicationProjectSavePath()
        {
            // Creates the folder on each call if it is missing, so callers can write to the
            // returned path at once.
            string path = userFoldersWritable ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/WeDo/Projects/" : V1_0_AND_V1_1_ApplicationProjectSavePath();
            if(!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public static string GetProjectCanvasLobbyPreviewPath(System.Guid projectID)
        {
            return GetProjectDataDirectoryPath(projectID) + "LobbyPreview.jpg";
        }

        public static string GetMediaStorageLocation()
        {
            // In the fallback case, media and documents both go to the current project save path
            // held by the app manager.
            string path = userFoldersWritable ? Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) + "/WeDo/" : AppManager.Instance.CurrentProjectSavePath;
            if(!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }
        public static string GetDocumentStorageLocation()
        {
            string path = userFoldersWritable ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/WeDo/" : AppManager.Instance.CurrentProjectSavePath;
            if(!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        /// <summary>
        /// The index is padded to two digits, so 3 gives "UserClip_03.json" and the clip data file
        /// "UserClip_03.clipdata", and names sort in numeric order up to 99.
        /// </summary>
        public static string GetUserClipPathForProjectID(System.Guid projectID, int index)
        {
            return GetProjectDataDirectoryPath(projectID) + "UserClip_" + index.ToString("00") + UserClipExtension;
        }

        public static string GetUserClipDataPathForProjectID(System.Guid projectID, int index)
        {
            return GetProjectDataDirectoryPath(projectID) + "UserClip_" + index.ToString("00") + UserClipDataExtension;
        }

        public static List<string> GetUserClipNamesForProjectID(System.Guid projectID)
        {
            List<string> returnClips = new List<string>();
            string projectPath = GetProjectDataDirectoryPath(projectID, false);
            // The trailing "/" is removed before listing, and names are returned without their
            // extension, sorted.
            string[] allMatches = Directory.GetFiles(projectPath.Remove(projectPath.Length - 1), "*" + UserClipExtension);

            foreach (string thisClip in allMatches)
            {
                string thisClipFilename = Path.GetFileNameWithoutExtension(thisClip);
                returnClips.Add(thisClipFilename);
            }

            returnClips.Sort();
            return returnClips;
        }

        public static string GetProjectFilePath(System.Guid projectID)
        {
            return ApplicationProjectSavePath() + GetProjectFileName(projectID);
        }

        public static string GetProjectFileName(System.Guid projectID)
        {
            return projectID.ToString() + PersisterUtilities.ProjectExtension; // File path is always uuid.proj
        }

        public static string GetExportedProjectFileName(string projectName)
        {
            return projectName + PersisterUtilities.ExportedProjectExtension;
        }

        /// <summary>
        /// Returns null when the file is missing or cannot be parsed, via ReadFromJsonFile.
        /// </summary>
        public static Project LoadProjectFile(string projectFilePath)
        {
            Project returnProject = ReadFromJsonFile<Project>(projectFilePath);
            return returnProject;
        }

        public static Project LoadProjectFile(System.Guid id)
        {
            Project returnProject = ReadFromJsonFile<Project>(GetProjectFilePath(id));
            return returnProject;
        }

        /// <summary>
        /// Saves under the id-based path in the current save folder; write errors are not caught
        /// here.
        /// </summary>
        public static void SaveProjectFile(Project project)
        {
            SaveProjectFileAs(project, GetProjectFilePath(project.Id));
        }

        public static void SaveProjectFileAs(Project project, string projectPath)
        {
            WriteToJsonFile(projectPath, project);
        }

        public static string GetProjectDataDirectoryPath(Guid projectID, bool relative = false)
        {
            // The directory is created even when only the relative form is asked for.
            string relativeDataDirectory = projectID + "/";
            string fullDataDirectory = ApplicationProjectSavePath() + relativeDataDirectory;
            IOUtil.Directory.CreateDirectory(fullDataDirectory);
            if (relative)
            {
                return relativeDataDirectory;
            }
            else
            {
                return fullDataDirectory;
            }
        }

        public static string GetProjectDataDirectoryPath(Guid projectID, string projectPath)
        {
            // Puts the data directory beside any given project file, so a project at X/abc.proj
            // with id G uses X/G/.
            string projectDataDirectory = Path.GetDirectoryName(projectPath) + "/" + projectID + "/";
            IOUtil.Directory.CreateDirectory(projectDataDirectory);
            return projectDataDirectory;
        }

        /// <summary>
        /// The output is plain text despite the method name, and the "R" round-trip format lets
        /// each float parse back to the same value.
        /// </summary>
        public static void WriteSamplesToBinaryFile(string filePath, Single[] objectToWrite)
        {
            IOUtil.Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            // Writes one sample per line as text in the invariant culture; the reader also accepts
            // a comma decimal separator, so files read the same across cultures.
            using (StreamWriter sw = new StreamWriter(IOUtil.File.Open(filePath), Encoding.UTF8))
            {
                foreach (Single sample in objectToWrite)
                {
                    sw.WriteLine(sample.ToString("R", CultureInfo.InvariantCulture));
                }
            }
            IOUtil.File.CloseFileOutputStream(filePath);
        }

        public static Single[] ReadSamplesFromBinaryFile(string filePath)
        {
            // Mobile approach.
            try
            {
                List<Single> SinglesToReturn = new List<float>();
                // Reads one float per line until the stream ends, so an empty file gives an empty
                // array. Any exception, including a line that is not numeric text, falls through
                // to the legacy reader.
                using (StreamReader reader = new StreamReader(IOUtil.File.OpenRead(filePath), Encoding.UTF8))
                {
                    while (reader.Peek() >= 0)
                    {
                        SinglesToReturn.Add(float.Parse(reader.ReadLine().Replace(',', '.'), CultureInfo.InvariantCulture));
                    }
                }

                return SinglesToReturn.ToArray();
            } catch(Exception e){
                Debug.LogError("Primary Couldnt read file at " + filePath + " " + e);
            }


            // Legacy system fallback
            try{
                // The legacy path deserialises a float array written by BinaryFormatter, and the
                // binder rejects any other type. If both readers fail, null is returned.
                System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
                using (Stream stream = new FileStream(filePath, FileMode.Open))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Binder = new SampleArrayBinder();
                    return (Single[])formatter.Deserialize(stream);
                }
            }catch(Exception e){
                Debug.LogError("Secondary Couldnt read file at " + filePath + " " + e);
            }
            return null;
        }

        // Only lets the legacy sample files resolve to a float array
        private sealed class SampleArrayBinder : SerializationBinder
        {
            /// <summary>
            /// Throwing here makes Deserialize fail, which the caller logs before returning null.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(Single[]).FullName)
                {
                    return typeof(Single[]);
                }
                throw new SerializationException("Unexpected type in sample file: " + typeName);
            }
        }

        public static T ReadFromJsonFile<T>(string filePath) where T : class // limiting generics to be a class.  We could also do "new()" to specify that it requires a constructor that takes no arguments
        {
            try
            {
                // Returns null when the file is missing or deserialisation throws, and both cases
                // are logged.
                if (IOUtil.File.Exists(filePath))
                {
                    return JsonConvert.DeserializeObject<T>(IOUtil.File.ReadAllText(filePath, Encoding.UTF8));
                }
                Debug.LogError("File not found at " + filePath);
            }
            catch (Exception e)
            {
                Debug.LogError("Couldnt read file at " + filePath + " " + e);
            }

            return null;
        }

        public static T ReadFromJsonString<T>(string jsonString) where T : class
        {
            try
            {
                // Null or empty input is logged and returns null without calling Json.NET.
                if (String.IsNullOrEmpty(jsonString)) {
                    Debug.LogError("The string is empty");
                } else {
                    return JsonConvert.DeserializeObject<T>(jsonString);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Couldnt read from stirng " + e);
            }

            return null;
        }

        public static void WriteToJsonFile<T>(string filePath, T objectToWrite)
        {
            // Creates the parent directory first and serialises with default Json.NET settings;
            // exceptions reach the caller.
            IOUtil.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(filePath));
            string jsonString = JsonConvert.SerializeObject(objectToWrite);
            IOUtil.File.WriteAllText(filePath, jsonString);
        }

        private static string GetFileFromStreamingAssets(string path)
        {
            string path2 = Application.streamingAssetsPath + path;
            string result = "";
            // On Android the streaming asset is fetched through WWW, busy-waiting on the calling
            // thread until the request finishes, then copied to a fixed file in persistent data
            // whose path is returned. On other platforms the streaming assets path is returned as
            // it is.
            if (Application.platform == RuntimePlatform.Android)
            {
                WWW wWW = new WWW(path2);
                while (!wWW.isDone)
                {
                }
                if (!string.IsNullOrEmpty(wWW.error))
                {
                    UnityEngine.Debug.LogError("GetFileFromStreamingAssets: Failed reading path '" + path + "' from " + path2 + ". Error: " + wWW.error);
                }
                string text = Application.persistentDataPath + "/wedo";
                IOUtil.File.WriteAllBytes(text, wWW.bytes);
                result = text;
            }
            else
            {
                result = path2;
            }
            return result;
        }

        // some cross platform paths point to read only directories where the application can't write on MacOS Catalina.
        // If the documents or pictures folder is not writable, fall back to the app data directory.
        public static void DetermineWritablePaths()
        {
            // Both folders must pass the write test; if either fails, every user-folder path
            // switches to the fallback.
            userFoldersWritable = CheckFolderWritable(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)) && CheckFolderWritable(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
            Debug.Log(userFoldersWritable ? "User domain storage folders are writable" : "Falling back to app-specific data folder for persistence!");
        }

        // returns the project id of the imported project
        public static string ImportProject(string projectPath)
        {
            string projectId = null;
            try
            {
                var archive = ZipFile.Open(projectPath, ZipArchiveMode.Read);
                string importedProjectId = "";
                // Takes the id from an entry whose name ends in ".proj", so "abc.proj" gives
                // "abc". When there are several such entries, the last one wins.
                archive.Entries.ToList().ForEach(entry =>
                {
                    if (entry.Name.EndsWith(ProjectExtension))
                    {
                        importedProjectId = entry.Name.Substring(0, entry.Name.Length - ProjectExtension.Length);
                    }
                });
                // An archive without a project file is not extracted and the method returns null;
                // after an exception it also returns null, once the error is logged.
                if (!String.IsNullOrEmpty(importedProjectId))
                {
                    // create the temp directory if it doesn't exist
                    if (!Directory.Exists(PersisterUtilities.ApplicationProjectSavePath() + "/temp/"))
                    {
                        Directory.CreateDirectory(PersisterUtilities.ApplicationProjectSavePath() + "/temp/");
                    }
                    // Everything is unpacked into a temp folder under the save path, not into the
                    // final project location.
                    ExtractArchiveToDirectory(archive, PersisterUtilities.ApplicationProjectSavePath() + "/temp/");
                    projectId = importedProjectId;
                }
                archive.Dispose();
            }
            catch (Exception e)
            {
                Debug.LogError(e.Source);
                Debug.LogError(e.Message);
            }
            return projectId;
        }

        // extracts every entry below destinationDirectory, overwriting existing files
        private static void ExtractArchiveToDirectory(ZipArchive archive, string destinationDirectory)
        {
            // The root gets a trailing separator so the prefix check below cannot accept a sibling
            // folder such as temp2 whose path merely starts with the same text.
            string destinationRoot = Path.GetFullPath(destinationDirectory);
            if (!destinationRoot.EndsWith(Path.DirectorySeparatorChar.ToString()) && !destinationRoot.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                destinationRoot += Path.DirectorySeparatorChar;
            }
            foreach (ZipArchiveEntry entry in archive.Entries)
            {
                string entryPath = Path.GetFullPath(Path.Combine(destinationRoot, entry.FullName));
                // An entry whose resolved path leaves the root, for example through "../", stops
                // the whole extraction with an IOException.
                if (!entryPath.StartsWith(destinationRoot, StringComparison.Ordinal))
                {
                    throw new IOException("Archive entry lies outside the destination directory: " + entry.FullName);
                }
                // An empty Name marks a directory entry. Files get their parent folders created
                // and overwrite existing files.
                if (String.IsNullOrEmpty(entry.Name))
                {
                    Directory.CreateDirectory(entryPath);
                }
                else
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(entryPath));
                    entry.ExtractToFile(entryPath, true);
                }
            }
        }

        /// <summary>
        /// Builds the archive in two steps. The project data directory is zipped with its base
        /// folder included, then the project JSON file is added at the root as "&lt;id&gt;.proj",
        /// the entry ImportProject looks for. Any failure is logged and returns false.
        /// </summary>
        public static bool ExportProject(Project project, string projectPath)
        {
            bool success = false;

            // get project data directory
            string projectDataDir = PersisterUtilities.GetProjectDataDirectoryPath(project.Id, false);
            // Adds ".wedo" unless it is already there, so "Test" becomes "Test.wedo".
            if (!projectPath.EndsWith(ExportedProjectExtension))
            {
                projectPath += ExportedProjectExtension;
            }
            try
            {
                // An existing archive is replaced, as the save dialog has allowed.
                File.Delete(projectPath);
                ZipFile.CreateFromDirectory(projectDataDir, projectPath, CompressionLevel.NoCompression, true);
                using (ZipArchive archive = ZipFile.Open(projectPath, ZipArchiveMode.Update))
                {
                    // write project json file
                    archive.CreateEntryFromFile(PersisterUtilities.GetProjectFilePath(project.Id), PersisterUtilities.GetProjectFileName(project.Id));
                    success = true;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
            return success;
        }

        /// <summary>
        /// Writes and then deletes a test file with a random name. Any exception, or the file
        /// missing after the write, counts as not writable.
        /// </summary>
        private static bool CheckFolderWritable(string folderPath)
        {
            try
            {
                string testFilePath = Path.Combine(folderPath, "WeDo_" + Path.GetRandomFileName() + ".test");
                IOUtil.File.WriteAllText(testFilePath, "test");
                if(IOUtil.File.Exists(testFilePath) == false)
                {
                    throw new Exception("couldn't create test file");
                }
                IOUtil.File.Delete(testFilePath);
            }
            catch (Exception e)
            {
                Debug.Log(string.Format("Folder '{0}' is NOT writable: {1}", folderPath, e.Message));
                return false;
            }
            Debug.Log(string.Format("Folder '{0}' is writable", folderPath));
            return true;
        }
    }

    /// <summary>
    /// A recorded clip with its raw samples, channel count, frequency, trim times and name; the
    /// empty constructor lets deserialisers create it.
    /// </summary>
    [Serializable]
    public class SerializedUserClip : IComparable
    {
        public float[] Samples;
        public int Frequency;
        public int Channels;
        public float ClipBeginTime;
        public float ClipEndTime;
        public string ClipName;

        public SerializedUserClip()
        {
            // empty constructor for serialization.
        }

        public SerializedUserClip(float[] samples, int channels, int frequency, float clipBeginTime, float clipEndTime, string clipName)
        {
            Samples = samples;
            Frequency = frequency;
            Channels = channels;
            ClipBeginTime = clipBeginTime;
            ClipEndTime = clipEndTime;
            ClipName = clipName;
        }

        /// <summary>
        /// Orders clips by name for sorting. obj must be a SerializedUserClip, and a null ClipName
        /// on this instance throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            return ClipName.CompareTo(((SerializedUserClip)obj).ClipName);
        }
    }

    /// <summary>
    /// Project metadata serialised to the &lt;id&gt;.proj file; the constructor leaves CanvasJson
    /// null.
    /// </summary>
    [Serializable]
    public class Project
    {
        public string Name;
        public Guid Id;
        public DateTime CreationDate;
        public DateTime LastOpenDate;
        public string CanvasJson;
        public string StudentDocumentationToolProject;
        public bool SDTLockedState;

        public Project()
        { }

        public Project(string name, Guid id, DateTime creationDate, DateTime lastOpenTime, string studentDocumentationToolProject, bool sDTLockedState)
        {
            Name = name;
            Id = id;
            CreationDate = creationDate;
            LastOpenDate = lastOpenTime;
            StudentDocumentationToolProject = studentDocumentationToolProject;
            SDTLockedState = sDTLockedState;
        }
    }
}
