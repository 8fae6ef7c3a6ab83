/*
 * Downloads an encrypted XML configuration from the server, decrypts it with SimpleAES and copies
 * its settings into playerData before saving. The settings cover social sign-in, rate-us
 * thresholds, and the energy system's max count, fill rate and video reward. It must be run with
 * StartCoroutine, since it yields on the web request. If the request fails, only an error is
 * logged and the stored values stay as they were.
 */
using UnityEngine;
using System.Collections;
using System.Xml;

public class ServerUtilsScript :  Singleton<ServerUtilsScript> {
	public delegate void FeedbackResultDelegate(bool success);

	protected ServerUtilsScript () {}

    public IEnumerator UpdataDataFromServer()
    {
        // Random.Range with ints excludes the max, giving 0 to 9999; the changing query string
        // makes each request a distinct URL so a cached copy isn't returned.
        string antiCache = Random.Range(0, 10000).ToString();
        string url = AppConfigurationScript.SERVER_CONF_URL + "?r=" + antiCache;
        WWW www = new WWW(url);
        // Suspends until the download completes; error stays null on success.
        yield return www;
        if (www.error == null)
        {
            Debug.Log("Got data from server");
            string decryptString = SimpleAES.DecryptStringAES(www.text, AppConfigurationScript.SCREEN_SIZE_MAX);

            XmlDocument xmldoc = new XmlDocument();
            // With no resolver, LoadXml doesn't fetch external DTDs or entities that the document
            // references.
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(decryptString);

            GeneralUtilsScript.setBoolValue(xmldoc["root"]["general"]["signinToSocialAutomatically"], out Singleton<GameManager>.Instance.playerData.general.signinToSocialAutomatically, 
                                            Singleton<GameManager>.Instance.playerData.general.signinToSocialAutomatically);

            GeneralUtilsScript.setUintlValue(xmldoc["root"]["rateUsSystem"]["minTimeForShowDays"], out Singleton<GameManager>.Instance.playerData.rateUsSystem.minTimeForShowDays,
                                            Singleton<GameManager>.Instance.playerData.rateUsSystem.minTimeForShowDays);

            GeneralUtilsScript.setUintlValue(xmldoc["root"]["rateUsSystem"]["minGamesForShow"], out Singleton<GameManager>.Instance.playerData.rateUsSystem.minGamesForShow,
                                            Singleton<GameManager>.Instance.playerData.rateUsSystem.minGamesForShow);

            //energySystemLive
            GeneralUtilsScript.setUintlValue(xmldoc["root"]["energy"]["maxCount"], out Singleton<GameManager>.Instance.playerData.energySystem.maxCount,
                                            Singleton<GameManager>.Instance.playerData.energySystem.maxCount);

            GeneralUtilsScript.setUintlValue(xmldoc["root"]["energy"]["fillRateMin"], out Singleton<GameManager>.Instance.playerData.energySystem.fillRateMin,
                                            Singleton<GameManager>.Instance.playerData.energySystem.fillRateMin);

            GeneralUtilsScript.setUintlValue(xmldoc["root"]["energy"]["videoReward"], out Singleton<GameManager>.Instance.playerData.energySystem.videoReward,
                                            Singleton<GameManager>.Instance.playerData.energySystem.videoReward);

            Singleton<GameManager>.Instance.SaveData();
        }
        else
        {
            Debug.Log("Error getting data from server: " + www.error);
        }
    }
}
