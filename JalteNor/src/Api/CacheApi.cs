/*
 * Reads JSON lists stored as text files in the Cache folder beside the executable and turns each
 * into a RetEntity of typed items. Each reader builds the path from Application.StartupPath, gets
 * the text through CacheHelper.GetCache and deserializes it with Newtonsoft.Json. Caught
 * exceptions are logged through LogHelper and reported as code "500" with the exception message.
 * The first four readers mark a null or empty cache with code "400", while the later ones fall
 * back on a null-coalescing default instead.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using JalteNor.Api;
using JalteNor.Model;
using JalteNor.Utilities;

namespace JalteNor.Api
{
	public class CacheApi
	{
		/// <summary>
		/// Starts three independent tasks and returns at once; nothing awaits them, so they run in
		/// no fixed order and their exceptions are not observed here.
		/// </summary>
		public static void SetZhuShouCache()
		{
			new Task(delegate()
			{
				ZhuShouApi.GetZhuShouRegexList();
			}).Start();
			new Task(delegate()
			{
				ZhuShouApi.GetZhuShouAppList();
			}).Start();
			new Task(delegate()
			{
				ZhuShouApi.GetPlugFileList();
			}).Start();
		}

		public static RetEntity<List<InfoKeyModel>> GetCACacheList()
		{
			RetEntity<List<InfoKeyModel>> retEntity = new RetEntity<List<InfoKeyModel>>();
			try
			{
				string fileName = Application.StartupPath + "/Cache/CAList.txt";
				string cache = CacheHelper.GetCache(fileName);
				// A missing or blank cache gives code "400" without calling the deserializer, so
				// callers can tell "no data" apart from a read or parse failure, which gives
				// "500".
				if (string.IsNullOrEmpty(cache))
				{
					retEntity.code = "400";
				}
				else
				{
					// On success the whole entity, including code and msg, comes from the stored
					// JSON and replaces the one built above.
					retEntity = Newtonsoft.Json.JsonConvert.DeserializeObject<RetEntity<List<InfoKeyModel>>>(cache);
				}
			}
			catch (Exception exception)
			{
				// The entity here is still the freshly built one, because an exception during the
				// read or the deserialize call stops the assignment.
				retEntity.code = "500";
				retEntity.msg = exception.Message;
				LogHelper.WriteLog(exception.Message, "GetCACacheList");
			}
			return retEntity;
		}

		public static RetEntity<List<InfoRaModel>> GetCARegCacheList()
		{
			RetEntity<List<InfoRaModel>> retEntity = new RetEntity<List<InfoRaModel>>();
			try
			{
				// Same flow as GetCACacheList; only the file, the item type and the log tag
				// differ.
				string fileName = Application.StartupPath + "/Cache/CARegexList.txt";
				string cache = CacheHelper.GetCache(fileName);
				if (string.IsNullOrEmpty(cache))
				{
					retEntity.code = "400";
				}
				else
				{
					retEntity = Newtonsoft.Json.JsonConvert.DeserializeObject<RetEntity<List<InfoRaModel>>>(cache);
				}
			}
			catch (Exception exception)
			{
				retEntity.code = "500";
				retEntity.msg = exception.Message;
				LogHelper.WriteLog(exception.Message, "CARegexList");
			}
			return retEntity;
		}

		public static RetEntity<List<AppModel>> GetAppList()
		{
			RetEntity<List<AppModel>> retEntity = new RetEntity<List<AppModel>>();
			try
			{
				string fileName = Application.StartupPath + "/Cache/AppList.txt";
				string cache = CacheHelper.GetCache(fileName);
				if (string.IsNullOrEmpty(cache))
				{
					retEntity.code = "400";
				}
				else
				{
					retEntity = Newtonsoft.Json.JsonConvert.DeserializeObject<RetEntity<List<AppModel>>>(cache);
				}
			}
			catch (Exception exception)
			{
				retEntity.code = "500";
				retEntity.msg = exception.Message;
				LogHelper.WriteLog(exception.Message, "AppQrModel");
			}
			return retEntity;
		}

		public static RetEntity<List<PlugFileEntity>> GetPlugFileList()
		{
			RetEntity<List<PlugFileEntity>> retEntity = new RetEntity<List<PlugFileEntity>>();
			try
			{
				string fileName = Application.StartupPath + "/Cache/PlugFileList.txt";
				string cache = CacheHelper.GetCache(fileName);
				if (string.IsNullOrEmpty(cache))
				{
					retEntity.code = "400";
				}
				else
				{
					retEntity = Newtonsoft.Json.JsonConvert.DeserializeObject<RetEntity<List<PlugFileEntity>>>(cache);
				}
			}
			catch (Exception exception)
			{
				retEntity.code = "500";
				retEntity.msg = exception.Message;
				LogHelper.WriteLog(exception.Message, "GetPlugFileList");
			}
			return retEntity;
		}

		public static RetEntity<List<JyxtModel>> GetJyxtCacheList()
		{
			RetEntity<List<JyxtModel>> retEntity = new RetEntity<List<JyxtModel>>();
			try
			{
				// Unlike the four readers above, this one has no separate "400" branch for empty
				// text.
				string fileName = Application.StartupPath + "/Cache/JyxtList.txt";
				string cache = CacheHelper.GetCache(fileName);
				// There is no empty-cache check here, unlike the lists above. An empty file gives no
				// entity from the deserializer, so the result keeps its default "500" instead of
				// producing "400".
				retEntity = Newtonsoft.Json.JsonConvert.DeserializeObject<RetEntity<List<JyxtModel>>>(cache) ?? retEntity;
				// Returning inside the try means the final return is reached only after the catch
				// block runs.
				return retEntity;
			}
			catch (Exception exception)
			{
				retEntity.code = "500";
				retEntity.msg = exception.Message;
				LogHelper.WriteLog(exception.Message, "GetJyxtCacheList");
			}
			return retEntity;
		}

		public static string GetContactCacheList()
		{
			try
			{
				string fileName = Application.StartupPath + "/Cache/ContactList.txt";
				// Returns the raw text unparsed, so callers must deserialize it themselves.
				return CacheHelper.GetCache(fileName);
			}
			catch (Exception)
			{
				// Any failure while reading the contact cache gives an empty string and is not
				// logged, unlike the other readers.
				return string.Empty;
			}
		}

		public static RetEntity<List<DicModel>> GetDicList(string name)
		{
			RetEntity<List<DicModel>> retEntity = new RetEntity<List<DicModel>>();
			try
			{
				// The caller's name picks the file, for example name "Area" reads Cache/Area.txt
				// under the startup path.
				string fileName = Application.StartupPath + "/Cache/" + name + ".txt";
				string cache = CacheHelper.GetCache(fileName);
				// If the deserializer returns null, as Json.NET does for empty text, the fresh
				// entity built above is kept, so callers never receive null from this path.
				retEntity = Newtonsoft.Json.JsonConvert.DeserializeObject<RetEntity<List<DicModel>>>(cache) ?? retEntity;
				return retEntity;
			}
			catch (Exception exception)
			{
				retEntity.code = "500";
				retEntity.msg = exception.Message;
				LogHelper.WriteLog(exception.Message, "GetDicList");
			}
			return retEntity;
		}

		public static RetEntity<List<PlugsModel>> GetPlugsList()
		{
			RetEntity<List<PlugsModel>> retEntity = new RetEntity<List<PlugsModel>>();
			try
			{
				string fileName = Application.StartupPath + "/Cache/ZhuShouNewPlugList.txt";
				string cache = CacheHelper.GetCache(fileName);
				// Same fallback as GetDicList, but reading the fixed ZhuShouNewPlugList file.
				retEntity = Newtonsoft.Json.JsonConvert.DeserializeObject<RetEntity<List<PlugsModel>>>(cache) ?? retEntity;
				return retEntity;
			}
			catch (Exception exception)
			{
				retEntity.code = "500";
				retEntity.msg = exception.Message;
				LogHelper.WriteLog(exception.Message, "ZhuShouNewPlugList");
			}
			return retEntity;
		}
	}
}
