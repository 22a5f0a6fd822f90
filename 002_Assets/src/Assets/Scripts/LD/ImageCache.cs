/*
 * Saves textures as JPG files in an "ImageCache" folder under persistentDataPath and loads them
 * back, stamped with each file's last write time. Init must run before the first save, because
 * File.WriteAllBytes does not create the folder.
 */
using UnityEngine;
using System.IO;

// Images kept as jpg files under persistentDataPath/ImageCache.
public class ImageCache {

	public class CacheData {
		public Texture2D image;
		public long timeStamp;	// UTC ticks of when the image was cached
	}

	private static ImageCache instance;
	public static ImageCache Instance {
		get {
			if(instance == null) instance = new ImageCache();
			return instance;
		}
	}

	private string folder {
		get { return Path.Combine(Application.persistentDataPath, "ImageCache"); }
	}

	public void Init() {
		Directory.CreateDirectory(folder);
	}

	public Texture2D GetCacheImage(string file) {
		CacheData data = GetCacheData(file);
		return data != null ? data.image : null;
	}

	public CacheData GetCacheData(string file) {
		string path = Path.Combine(folder, file);
		if(!File.Exists(path)) return null;
		CacheData data = new CacheData();
		data.image = new Texture2D(2, 2);
		// LoadImage replaces the small texture's size and pixels with those of the decoded file.
		data.image.LoadImage(File.ReadAllBytes(path));
		// UTC ticks, so the stamp can be compared with DateTime.UtcNow.Ticks.
		data.timeStamp = File.GetLastWriteTimeUtc(path).Ticks;
		return data;
	}

	public void CacheImageToJPG(string file, Texture2D image) {
		if(image == null) return;
		// Writing under an existing name overwrites that file whole.
		File.WriteAllBytes(Path.Combine(folder, file), image.EncodeToJPG());
	}
}
