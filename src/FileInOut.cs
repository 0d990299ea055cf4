using System;
using System.IO;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

/**
 * "Kor"
 * 파일 입출력 관련 클래스. 정적 형태
 * 디렉토리 자동 만들어줌
 * 기본적으로 Application.persistentDataPath 를 통과한다
 * 
 * "Eng"
 * file path & file open,write function class
 * path auto create
 * start from Application.persistentDataPath
 */
public class FileInOut
{
    /// <summary>
    /// 파일을 읽는 메소드
    /// string 사용시에, System.IO 를 using 안해줘도 됨
    /// 추후 파일 읽기 쓰기에 대한 사용 실례는
    /// DataManager.cs에서의 응용을 참조
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static string ReadFile(string path, bool isObfuscate = false)
    {
        // The path is split on both separators and rebuilt with '/'. The last segment is the file
        // name; a path with no separator gives an empty directory, which resolves against the
        // working directory.
        string[] paths = path.Split('/', '\\');
        string strtemp = string.Empty;
        for (int i = 0, cnt = paths.Length - 1; i < cnt; i++)
            strtemp += paths[i] + "/";
        string filepath = paths[paths.Length - 1];

        return ReadFile(strtemp, filepath, isObfuscate);
    }
    /// <summary>
    /// 파일을 읽는 메소드
    /// string 사용시에, System.IO 를 using 안해줘도 됨
    /// 추후 파일 읽기 쓰기에 대한 사용 실례는
    /// DataManager.cs에서의 응용을 참조
    /// 디렉터리 중첩에 유의
    /// </summary>
    /// <param name="dirPath"></param>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public static string ReadFile(string dirPath, string filePath, bool isObfuscate = false)
    {
        // Creates the directory if it is missing, so reading never fails for lack of a folder.
        CheckDirectoryEnable(dirPath); // 만들어져 있는지 확인한다

        string str = string.Empty;


        FileStream fileStream = new FileStream(dirPath + filePath, FileMode.OpenOrCreate);
        StreamReader streamReader = new StreamReader(fileStream);


        if (isObfuscate)
        {
            str = TextCrypt.AESDecrypt256(streamReader.ReadToEnd());
        }
        else
        {
            str = streamReader.ReadToEnd();
        }

        // The streams are disposed only on the success path; an exception from decryption leaves
        // the file handle open.
        streamReader.Dispose();
        fileStream.Dispose();

        return str;
    }

    /// <summary>
    /// 파일을 쓰는 메소드
    /// string 사용시에, System.IO 를 using 안해줘도 됨
    /// 추후 파일 읽기 쓰기에 대한 사용 실례는
    /// DataManager.cs에서의 응용을 참조
    /// </summary>
    /// <param name="path"></param>
    /// <param name="strWrite"></param>
    public static void WriteFile(string path, string strWrite, bool isObfuscate = false)
    {
        string[] paths = path.Split('/', '\\');
        string strtemp = string.Empty;
        for (int i = 0, cnt = paths.Length - 1; i < cnt; i++)
            strtemp += paths[i] + "/";
        string filepath = paths[paths.Length - 1];

        WriteFile(strtemp, filepath, strWrite, isObfuscate);
    }

    /// <summary>
    /// 파일을 쓰는 메소드
    /// string 사용시에, System.IO 를 using 안해줘도 됨
    /// 추후 파일 읽기 쓰기에 대한 사용 실례는
    /// DataManager.cs에서의 응용을 참조
    /// 디렉터리 중첩에 유의
    /// </summary>
    /// <param name="dirPath"></param>
    /// <param name="filePath"></param>
    /// <param name="strWrite"></param>
    public static void WriteFile(string dirPath, string filePath, string strWrite, bool isObfuscate = false)
    {
        CheckDirectoryEnable(dirPath); // 만들어져 있는지 확인한다	

        // The old file is deleted first because OpenOrCreate does not truncate, and a shorter
        // write would otherwise leave stale bytes at the end.
        if (File.Exists(dirPath + filePath))
        {
            File.Delete(dirPath + filePath);
        }

        FileStream fileStream = new FileStream(dirPath + filePath, FileMode.OpenOrCreate);
        StreamWriter streamWriter = new StreamWriter(fileStream);

        if (isObfuscate)
        {
            streamWriter.Write(TextCrypt.AESEncrypt256(strWrite));
        }
        else
        {
            streamWriter.Write(strWrite);
        }

        streamWriter.Dispose();
        fileStream.Dispose();
    }

    /// <summary>
    /// 파일 관련 기능, 이게 있어야지 뭘 할수가 있죠
    /// </summary>
    /// <param name="strdir"></param>
    /// <returns></returns>
    public static bool CheckDirectoryEnable(string dirPath, bool isCreate = true)
    {
        DirectoryInfo directoryInfo = new DirectoryInfo(string.IsNullOrEmpty(dirPath) ? "." : dirPath);

        if (isCreate && !directoryInfo.Exists)
        {
            // Create makes any missing parent folders as well.
            directoryInfo.Create(); // 디렉토리가 없으니, 디버그에서 알려준 경로에 디렉토리를 만듭니다.
        }

        // With isCreate false this only reports whether the directory exists.
        return directoryInfo.Exists;
    }

    /// <summary>
    /// 해당 파일이 존재하는지 검사하는 메소드
    /// </summary>
    /// <param name="dirPath"></param>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public static bool CheckFileEnable(string dirPath, string filePath)
    {
        DirectoryInfo directoryInfo = new DirectoryInfo(string.IsNullOrEmpty(dirPath) ? "." : dirPath);

        // Checks the directory first so the file check is skipped when the folder is missing.
        if (!directoryInfo.Exists) return false;

        FileInfo fileInfo = new FileInfo(dirPath + filePath);

        return fileInfo.Exists;
    }

    /// <summary>
    /// 오직 파일만 삭제
    /// </summary>
    /// <param name="path"></param>
    public static void RemoveFile(string path)
    {
        string[] paths = path.Split('/', '\\');
        string strtemp = string.Empty;
        for (int i = 0, cnt = paths.Length - 1; i < cnt; i++)
            strtemp += paths[i] + "/";
        string filepath = paths[paths.Length - 1];

        RemoveFile(strtemp, filepath);
    }

    /// <summary>
    /// dir path with file path
    /// </summary>
    /// <param name="dirPath"></param>
    /// <param name="filePath"></param>
    public static void RemoveFile(string dirPath, string filePath)
    {
        // A missing directory is created even though only a file is being removed.
        CheckDirectoryEnable(dirPath);

        if (File.Exists(dirPath + filePath))
        {
            File.Delete(dirPath + filePath);
        }
    }

    /// <summary>
    /// 폴더를 안의 파일과 함께 모두 삭제합니다
    /// </summary>
    /// <param name="dirPath"></param>
    public static void RemoveFileInDir(string dirPath)
    {
        // Recursive delete; throws if the directory does not exist.
        Directory.Delete(dirPath, true);
    }

    /// <summary>
    /// write binary from path
    /// </summary>
    /// <param name="path"></param>
    /// <param name="t"></param>
    public static void WriteBinary(string path, object t)
    {
        string[] paths = path.Split('/', '\\');
        string strtemp = string.Empty;
        for (int i = 0, cnt = paths.Length - 1; i < cnt; i++)
            strtemp += paths[i] + "/";
        string filepath = paths[paths.Length - 1];

        CheckDirectoryEnable(strtemp);

        WriteBinary(strtemp, filepath, t);
    }

    /// <summary>
    /// ouput binary file
    /// can input any data type
    /// </summary>
    /// <param name="dir"></param>
    /// <param name="file"></param>
    /// <param name="t"></param>
    public static void WriteBinary(string dir, string file, object t)
    {
        string path = dir + file;
        BinaryFormatter bf = new BinaryFormatter();
        // Create truncates an existing file, so a shorter object leaves no old bytes behind.
        FileStream fs = File.Open(path, FileMode.Create);
        bf.Serialize(fs, t);
        fs.Close();
    }

    /// <summary>
    /// load binary file from path
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="path"></param>
    /// <returns></returns>
    public static T ReadBInary<T>(string path)
    {
        string[] paths = path.Split('/', '\\');
        string strtemp = string.Empty;
        for (int i = 0, cnt = paths.Length - 1; i < cnt; i++)
            strtemp += paths[i] + "/";
        string filepath = paths[paths.Length - 1];

        CheckDirectoryEnable(strtemp);

        return ReadBInary<T>(strtemp, filepath);
    }

    /// <summary>
    /// load binary file
    /// deserialize and insert 
    /// return default if not exist
    /// work PC
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="dir"></param>
    /// <param name="file"></param>
    /// <returns></returns>
    public static T ReadBInary<T>(string dir, string file)
    {
        string path = dir + file;
        // A missing file returns default(T), which is null for reference types.
        if (!File.Exists(path))
            return default(T);

        BinaryFormatter bf = new BinaryFormatter();
        FileStream fs = File.Open(path, FileMode.Open);
        T t = default(T);
        try
        {
            // Any deserialization error is swallowed and default(T) is returned, so a corrupt file
            // looks the same as a missing one.
            t = (T)bf.Deserialize(fs);
        }
        catch
        {
        }
        fs.Close();

        return t;
    }
}
