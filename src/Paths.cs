using System;
using System.IO;
using System.Windows.Forms;

namespace AMVComplex2
{
    class Paths
    {
        /// <summary>
        /// An empty string marks "not yet resolved". The architecture is checked once per process.
        /// </summary>
        private static string cachedToolFFmpeg = string.Empty;

        /// <summary>
        /// Путь к утилите ffmpeg.
        /// </summary>
        public static string ToolFFmpeg
        {
            get
            {
                if( cachedToolFFmpeg == string.Empty)
                {
                    // PROCESSOR_ARCHITEW6432 is set when a 32-bit process runs on 64-bit Windows,
                    // so both variables are checked.
                    if (Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE", EnvironmentVariableTarget.Machine) == "AMD64"
                    || Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432", EnvironmentVariableTarget.Machine) == "AMD64")// Получаем информацию об архитектуре процессора
                    {
                        cachedToolFFmpeg = ToolFFmpeg64;
                    }
                    else
                    {
                        cachedToolFFmpeg = ToolFFmpeg32;
                    }
                }
              
                return cachedToolFFmpeg;
            }
        }

        /// <summary>
        /// Путь к утилите ffmpeg 32 бит.
        /// </summary>
        public static string ToolFFmpeg32
        {
            get
            {
                return Application.StartupPath + @"\tools\ffmpeg.exe";
            }
        }
        /// <summary>
        /// Путь к утилите ffmpeg 64 бит.
        /// </summary>
        public static string ToolFFmpeg64
        {
            get
            {
                return Application.StartupPath + @"\tools\ffmpeg64.exe";
            }
        }

        /// <summary>
        /// Файл с логом.
        /// </summary>
        public static string LogFile
        {
            get
            {
                return Application.StartupPath + @"\tools\log.txt";
            }
        }

        /// <summary>
        /// Файл с настройками.
        /// </summary>
        public static string Settings
        {
            get
            {
                return Application.StartupPath + @"\tools\settings";
            }
        }

       /// <summary>
        /// Файл с аргументами.
        /// </summary>
        public static string Arguments
        {
            get
            {
                return Application.StartupPath + @"\tools\arguments";
            }
        }

        /// <summary>
        /// Файл с пользовательским пресетом.
        /// </summary>
        public static string CustomPreset
        {
            get
            {
                return Application.StartupPath + @"\tools\preset.txt";
            }
        }
        /// <summary>
        /// Директория с утилями.
        /// </summary>    
        public static string ToolsDirectory
        {
            get
            {
                return Application.StartupPath + @"\tools";
            }
        }

        /// <summary>
        /// Quotes a path for a command line. Embedded quotes are not escaped.
        /// </summary>
        public static string Wrap(string path)
        {
            return '"' + path + '"';
        }

        public static string GetNewMp4File(string filePath, string postfix)
        {             
            var directory = Path.GetDirectoryName(filePath);
            // Ensures one trailing separator. A null directory, as for a root path, or an empty one,
            // as for a bare file name, is left out and gives a bare file name.
            if (!string.IsNullOrEmpty(directory) && directory[directory.Length - 1] != Path.DirectorySeparatorChar)
            {
                directory += Path.DirectorySeparatorChar;
            }

            // Имя файла (без пути)
            var fileName = directory + Path.GetFileNameWithoutExtension(filePath);

            // Имя файла с учетом постфикса
            var outputFileName = fileName + postfix + ".mp4";

            // Если такой файл уже есть, увеличиваем суфикс 
            var suffix = 1;
            // Existing files are never overwritten. "clip.avi" with "_full" tries clip_full.mp4,
            // then clip_full_1.mp4, clip_full_2.mp4, and so on.
            while (File.Exists(outputFileName))
            {
                // The numbered name is built from the base name, so suffixes replace each other
                // instead of piling up.
                outputFileName = string.Format("{0}{3}_{1}{2}", fileName, suffix, ".mp4", postfix);
                suffix++;
            }

            return outputFileName;
        }
    }
}
