using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JalteNor.Api;
using JalteNor.Model;
using JalteNor.Utilities;

namespace JalteNor.Api
{
	public class JHApi
	{
		/// <summary>
		/// Sends the code to the phone as a text message. The message text promises one-minute
		/// validity, but this method does not enforce that, and the caller must check it.
		/// </summary>
		public static RetEntity<object> SendYzm(string tel, string yzmStr)
		{
			RetEntity<object> retEntity = new RetEntity<object>();
			try
			{
				string content = string.Concat(new string[]
				{
					"您的验证码",
					yzmStr,
					"，该验证码1分钟内有效，请勿泄漏于他人！"
				});
				Hashtable ht = new Hashtable
				{
					{
						"DestinationAddresses",
						tel
					},
					{
						"Message",
						content
					}
				};
				string serStr = JsonConvert.SerializeObject(ht);
				string str = "/dev-api/hlht/msg/send";
				// This call passes a relative path with an empty last argument, unlike the signed
				// calls that go through HttpWebJHHelper with a key id and HMAC.
				string reqData = HttpWebHelper.GetReqData(str, serStr, "post", "");
				retEntity = JsonConvert.DeserializeObject<RetEntity<object>>(reqData);
				return retEntity;
			}
			catch (Exception exception)
			{
				retEntity.code = "500";
				retEntity.msg = exception.Message;
				LogHelper.WriteLog(exception.Message, exception);
			}
			return retEntity;
		}

		/// <summary>
		/// Merges company records (usertype "1", keyed by legal code) and personal records
		/// (usertype "2", keyed by ID card) found for one phone number. Both lookups always run
		/// before any result is checked.
		/// </summary>
		public static RetEntity<List<UserModel>> GetUserList(string tel)
		{
			RetEntity<List<UserModel>> retEntity = new RetEntity<List<UserModel>>();
			RetEntity<List<UserDwModel>> dwUserList = JHApi.GetDwUserList(tel);
			RetEntity<List<UserPersonModel>> personUserList = JHApi.GetPersonUserList(tel);
			// Only a company lookup failure aborts the merge. A failed or empty personal lookup is
			// silently skipped.
			if (dwUserList.code == "500")
			{
				retEntity.code = "500";
				retEntity.msg = dwUserList.msg;
			}
			else
			{
				List<UserModel> list = new List<UserModel>();
				// This branch does not check for null data, unlike the personal branch below, so a
				// "200" response with no data would throw here.
				if (dwUserList.code == "200")
				{
					foreach (UserDwModel current in dwUserList.data)
					{
						list.Add(new UserModel
						{
							usercode = current.LEGAL_CODE,
							username = current.LEGAL_NAME,
							userDw = current,
							usertype = "1"
						});
					}
				}
				if (personUserList.code == "200" && personUserList.data != null)
				{
					foreach (UserPersonModel current2 in personUserList.data)
					{
						list.Add(new UserModel
						{
							usercode = current2.idCard,
							username = current2.userName,
							userPerson = current2,
							usertype = "2"
						});
					}
				}
				if (list.Count > 0)
				{
					retEntity.code = "200";
					retEntity.data = list;
				}
				else
				{
					// "440" means both lookups ran without a hard failure but found nobody.
					retEntity.code = "440";
				}
			}
			return retEntity;
		}

		public static RetEntity<List<UserDwModel>> GetDwUserList(string tel)
		{
			RetEntity<List<UserDwModel>> retEntity = new RetEntity<List<UserDwModel>>();
			try
			{
				// Only the first page of at most 100 records is requested, so any further matches
				// are dropped.
				Hashtable hashtable = new Hashtable
				{
					{
						"page",
						"1"
					},
					{
						"page_size",
						"100"
					},
					{
						"legal_contact_phone",
						tel
					}
				};
				// The signature covers the serialized body. The same Hashtable is serialized again
				// for sending, so both strings must match exactly or the server's check would see
				// a different body.
				string text = AppHelper.HMACSHA1Text(JsonConvert.SerializeObject(hashtable), AppHelper.appsecret);
				string reqURL = Program.configEntity.ApiUrl + "/dev-api/hlht/jh/legalperson";
				string reqData = HttpWebJHHelper.GetReqData(reqURL, JsonConvert.SerializeObject(hashtable), "post", AppHelper.appkeyid, text);
				retEntity = JsonConvert.DeserializeObject<RetEntity<List<UserDwModel>>>(reqData);
			}
			catch (Exception exception)
			{
				retEntity.code = "500";
				retEntity.msg = exception.Message;
				LogHelper.WriteLog(exception.Message, "GetDwUserList");
			}
			return retEntity;
		}

		public static RetEntity<List<UserPersonModel>> GetPersonUserList(string tel)
		{
			RetEntity<List<UserPersonModel>> retEntity = new RetEntity<List<UserPersonModel>>();
			try
			{
				Hashtable hashtable = new Hashtable
				{
					{
						"tel",
						tel
					}
				};
				string text = AppHelper.HMACSHA1Text(JsonConvert.SerializeObject(hashtable), AppHelper.appsecret);
				string reqURL = Program.configEntity.ApiUrl + "/dev-api/hlht/jh/center/user";
				string reqData = HttpWebJHHelper.GetReqData(reqURL, JsonConvert.SerializeObject(hashtable), "post", AppHelper.appkeyid, text);
				retEntity = JsonConvert.DeserializeObject<RetEntity<List<UserPersonModel>>>(reqData);
			}
			catch (Exception exception)
			{
				retEntity.code = "500";
				retEntity.msg = exception.Message;
				LogHelper.WriteLog(exception.Message, "GetPersonUserList");
			}
			return retEntity;
		}

		public static RetEntity<List<HuiYuanInfoModel>> GetHuiYuanList(string danweiguid, string usertype)
		{
			RetEntity<List<HuiYuanInfoModel>> retEntity = new RetEntity<List<HuiYuanInfoModel>>();
			try
			{
				Hashtable hashtable = new Hashtable
				{
					{
						"page",
						"1"
					},
					{
						"page_size",
						"10"
					}
				};
				// A usertype of "1" sends the id as danweiguid, and any other value sends it as
				// legal_code. The parameter name fits only the first case.
				if (usertype == "1")
				{
					hashtable.Add("danweiguid", danweiguid);
				}
				else
				{
					hashtable.Add("legal_code", danweiguid);
				}
				string text = AppHelper.HMACSHA1Text(JsonConvert.SerializeObject(hashtable), AppHelper.appsecret);
				string reqURL = Program.configEntity.ApiUrl + "/dev-api/hlht/jh/huiyuanuser";
				string reqData = HttpWebJHHelper.GetReqData(reqURL, JsonConvert.SerializeObject(hashtable), "post", AppHelper.appkeyid, text);
				retEntity = JsonConvert.DeserializeObject<RetEntity<List<HuiYuanInfoModel>>>(reqData);
			}
			catch (Exception exception)
			{
				retEntity.code = "500";
				retEntity.msg = exception.Message;
				LogHelper.WriteLog(exception.Message, "GetHuiYuanList");
			}
			return retEntity;
		}

		/// <summary>
		/// True only when one of the first ten membership records for this legal code and dognum
		/// has auditstatus "3". Any error, non-200 code or empty page returns false, so failure
		/// looks the same as "not a member".
		/// </summary>
		public static bool IsExsitHuiYuan(string legal_code, string dognum)
		{
			bool result = false;
			RetEntity<List<HuiYuanInfoModel>> retEntity = new RetEntity<List<HuiYuanInfoModel>>();
			try
			{
				Hashtable hashtable = new Hashtable
				{
					{
						"page",
						"1"
					},
					{
						"page_size",
						"10"
					},
					{
						"legal_code",
						legal_code
					},
					{
						"dognum",
						dognum
					}
				};
				string text = AppHelper.HMACSHA1Text(JsonConvert.SerializeObject(hashtable), AppHelper.appsecret);
				string reqURL = Program.configEntity.ApiUrl + "/dev-api/hlht/jh/huiyuanuser";
				string reqData = HttpWebJHHelper.GetReqData(reqURL, JsonConvert.SerializeObject(hashtable), "post", AppHelper.appkeyid, text);
				retEntity = JsonConvert.DeserializeObject<RetEntity<List<HuiYuanInfoModel>>>(reqData);
				if (retEntity.code == "200" && (from u in retEntity.data
				where u.auditstatus == "3"
				select u).ToList<HuiYuanInfoModel>().Count<HuiYuanInfoModel>() > 0)
				{
					result = true;
				}
			}
			catch (Exception exception)
			{
				retEntity.code = "500";
				retEntity.msg = exception.Message;
				LogHelper.WriteLog(exception.Message, "GetHuiYuanList");
			}
			return result;
		}

		public static RetEntity<int> AddHuiYuan(HuiYuanInfoModel infoModel)
		{
			RetEntity<int> retEntity = new RetEntity<int>();
			try
			{
				string serStr = JsonConvert.SerializeObject(infoModel);
				string text = AppHelper.HMACSHA1Text(serStr, AppHelper.appsecret);
				string str = "/dev-api/hlht/jh/huiyuanuser/insert";
				// The path is relative here, while the list queries prefix
				// Program.configEntity.ApiUrl. Changing either style affects which host the
				// request reaches.
				string reqData = HttpWebJHHelper.GetReqData(str, serStr, "post", AppHelper.appkeyid, text);
				retEntity = JsonConvert.DeserializeObject<RetEntity<int>>(reqData);
			}
			catch (Exception exception)
			{
				retEntity.code = "500";
				retEntity.msg = exception.Message;
				LogHelper.WriteLog(exception.Message, exception);
			}
			return retEntity;
		}

		public static RetEntity<int> UpdateHuiYuan(UpdateBodyModel infoModel)
		{
			RetEntity<int> retEntity = new RetEntity<int>();
			try
			{
				string serStr = JsonConvert.SerializeObject(infoModel);
				string text = AppHelper.HMACSHA1Text(serStr, AppHelper.appsecret);
				string str = "/dev-api/hlht/jh/huiyuanuser/update";
				// Updates go out with the "put" method. Inserts and queries use "post".
				string reqData = HttpWebJHHelper.GetReqData(str, serStr, "put", AppHelper.appkeyid, text);
				retEntity = JsonConvert.DeserializeObject<RetEntity<int>>(reqData);
			}
			catch (Exception exception)
			{
				retEntity.code = "500";
				retEntity.msg = exception.Message;
				LogHelper.WriteLog(exception.Message, exception);
			}
			return retEntity;
		}

		public static RetEntity<List<CAModel>> GetCAList(HuiYuanInfoModel infoModel)
		{
			RetEntity<List<CAModel>> retEntity = new RetEntity<List<CAModel>>();
			try
			{
				Hashtable hashtable = new Hashtable
				{
					{
						"dognum",
						infoModel.dognum
					},
					{
						"legal_code",
						infoModel.legal_code
					}
				};
				string text = AppHelper.HMACSHA1Text(JsonConvert.SerializeObject(hashtable), AppHelper.appsecret);
				string reqURL = Program.configEntity.ApiUrl + "/dev-api/hlht/jh/exca";
				string reqData = HttpWebJHHelper.GetReqData(reqURL, JsonConvert.SerializeObject(hashtable), "post", AppHelper.appkeyid, text);
				retEntity = JsonConvert.DeserializeObject<RetEntity<List<CAModel>>>(reqData);
			}
			catch (Exception exception)
			{
				retEntity.code = "500";
				retEntity.msg = exception.Message;
				LogHelper.WriteLog(exception.Message, "GetHuiYuanList");
			}
			return retEntity;
		}

		public static RetEntity<int> AddCA(CAModel infoModel)
		{
			RetEntity<int> retEntity = new RetEntity<int>();
			try
			{
				string serStr = JsonConvert.SerializeObject(infoModel);
				string text = AppHelper.HMACSHA1Text(serStr, AppHelper.appsecret);
				string str = "/dev-api/hlht/jh/exca/insert";
				string reqData = HttpWebJHHelper.GetReqData(str, serStr, "post", AppHelper.appkeyid, text);
				retEntity = JsonConvert.DeserializeObject<RetEntity<int>>(reqData);
			}
			catch (Exception exception)
			{
				retEntity.code = "500";
				retEntity.msg = exception.Message;
				LogHelper.WriteLog(exception.Message, exception);
			}
			return retEntity;
		}

		public static RetEntity<int> UpdateCA(UpdateBodyCAModel infoModel)
		{
			RetEntity<int> retEntity = new RetEntity<int>();
			try
			{
				string serStr = JsonConvert.SerializeObject(infoModel);
				string text = AppHelper.HMACSHA1Text(serStr, AppHelper.appsecret);
				string str = "/dev-api/hlht/jh/exca/update";
				string reqData = HttpWebJHHelper.GetReqData(str, serStr, "put", AppHelper.appkeyid, text);
				retEntity = JsonConvert.DeserializeObject<RetEntity<int>>(reqData);
			}
			catch (Exception exception)
			{
				retEntity.code = "500";
				retEntity.msg = exception.Message;
				LogHelper.WriteLog(exception.Message, exception);
			}
			return retEntity;
		}

		/// <summary>
		/// Lists the seals bound to a key serial number. Unlike the membership and certificate
		/// calls, this request is not HMAC-signed.
		/// </summary>
		public static RetEntity<SealResModel<List<SealInfoVo>>> ListByKeySn(string keySn)
		{
			RetEntity<SealResModel<List<SealInfoVo>>> retEntity = new RetEntity<SealResModel<List<SealInfoVo>>>();
			try
			{
				string str = "/dev-api/hlht/jg/listByKeySn";
				SealReqModel value = new SealReqModel
				{
					keySn = keySn
				};
				string serStr = JsonConvert.SerializeObject(value);
				string reqData = HttpWebHelper.GetReqData(str, serStr, "post", "");
				retEntity = JsonConvert.DeserializeObject<RetEntity<SealResModel<List<SealInfoVo>>>>(reqData);
			}
			catch (Exception exception)
			{
				retEntity.code = "500";
				retEntity.msg = exception.Message;
				LogHelper.WriteLog(exception.Message, exception);
			}
			return retEntity;
		}

		public static RetEntity<SealResModel<SealReqModel>> AddSeal(SealReqModel infoModel)
		{
			RetEntity<SealResModel<SealReqModel>> retEntity = new RetEntity<SealResModel<SealReqModel>>();
			try
			{
				string serStr = JsonConvert.SerializeObject(infoModel);
				// The double slash is part of the path as sent. Normalizing it changes the request
				// URL.
				string str = "/dev-api//hlht/jg/addAndMakeGmSeals";
				string reqData = HttpWebHelper.GetReqData(str, serStr, "post", "");
				retEntity = JsonConvert.DeserializeObject<RetEntity<SealResModel<SealReqModel>>>(reqData);
			}
			catch (Exception exception)
			{
				retEntity.code = "500";
				retEntity.msg = exception.Message;
				LogHelper.WriteLog(exception.Message, exception);
			}
			return retEntity;
		}

		public static RetEntity<SealResModel<object>> DelSeal(SealReqModel infoModel)
		{
			RetEntity<SealResModel<object>> retEntity = new RetEntity<SealResModel<object>>();
			try
			{
				string serStr = JsonConvert.SerializeObject(infoModel);
				string str = "/dev-api//hlht/jg/deleteUser";
				string reqData = HttpWebHelper.GetReqData(str, serStr, "post", "");
				retEntity = JsonConvert.DeserializeObject<RetEntity<SealResModel<object>>>(reqData);
			}
			catch (Exception exception)
			{
				retEntity.code = "500";
				retEntity.msg = exception.Message;
				LogHelper.WriteLog(exception.Message, exception);
			}
			return retEntity;
		}
	}
}
