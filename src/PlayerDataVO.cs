/*
 * Holds the player's saved progress and settings in nested records (general, achievements,
 * rate-us, energy and per-world level info) and turns them into an AES-encrypted XML string and
 * back. The constructor builds a full default tree sized by Constants.NUM_OF_WORLDS and
 * Constants.NUM_OF_LEVELS_IN_WORLD. LoadFromString overwrites that tree in place, so it needs an
 * already constructed instance. ConvertToXMLStr writes the element and attribute names
 * LoadFromString looks up, so a renamed or moved field must change in both.
 */
using UnityEngine;
using System;
using System.Xml;

public class PlayerDataVO {

	/// <summary>
	/// Set by the constructor and written under general by ConvertToXMLStr, but LoadFromString
	/// never reads it back, so a loaded instance keeps the constructor's value.
	/// </summary>
	public int dbVersion;
	
	public General general;
	public Achievements achievements; 
	public RateUsSystem rateUsSystem;
	public EnergySystem energySystem;
	public WorldInfo[] worldsInfo;

	/// <summary>
	/// Bounds come from Constants, not from array lengths, so worldsInfo and every levels array
	/// must be at least that long, as the constructor ensures. Example: counts of 1 and 2 on two
	/// levels and 0 elsewhere give 3.
	/// </summary>
	public int GetTotalExplodeWithSheild() {
		int result = 0;
		for (int worldIdx = 0; worldIdx<Constants.NUM_OF_WORLDS; ++worldIdx) {
			for (int levelIdx = 0; levelIdx<Constants.NUM_OF_LEVELS_IN_WORLD; ++levelIdx) {
				result += worldsInfo[worldIdx].levels[levelIdx].explodeWithShield; 
			}
		}
		return result;
	}

	/// <summary>
	/// Same walk as GetTotalExplodeWithSheild, adding numOfStars; levels at 3, 2 and 0 stars with
	/// all others at 0 give 5.
	/// </summary>
	public int GetTotalNumberOfStars() {
		int result = 0;
		for (int worldIdx = 0; worldIdx<Constants.NUM_OF_WORLDS; ++worldIdx) {
			for (int levelIdx = 0; levelIdx<Constants.NUM_OF_LEVELS_IN_WORLD; ++levelIdx) {
				result += worldsInfo[worldIdx].levels[levelIdx].numOfStars; 
			}
		}
		return result;
	}
	
	public PlayerDataVO() {

		this.dbVersion = AppConfigurationScript.DBVersion;
		
		this.energySystem = new EnergySystem();

		this.general = new General(); 
		this.achievements = new Achievements(); 
		this.rateUsSystem = new RateUsSystem(); 
		// WorldInfo's constructor fills its own levels, so after the loop every
		// worldsInfo[w].levels[l] within the Constants bounds is non-null.
		this.worldsInfo = new WorldInfo[Constants.NUM_OF_WORLDS];
		for (int i=0; i<Constants.NUM_OF_WORLDS; ++i) {
			this.worldsInfo[i] = new WorldInfo();
		}
		//unlock 1-1
		this.worldsInfo [0].levels [0].started = true;
		// Indexing [0][0] needs at least one world and one level; with LevelInfo defaults, the
		// first level of the first world is the only one marked started.
		this.worldsInfo[0].levels[0].numOfStars = 0;
		// A fresh GUID is made on every construction; it survives only if no load happens or a
		// load fails before userId is read.
		this.general.userId = Guid.NewGuid().ToString();
	}

	//if had error using LoadFromString to load data, DB will be set to default values using DBVO ctor
	public void LoadFromString(string XMLStrEnc) {
		
		// One try block covers every step, so the first exception ends the load: fields assigned
		// before it keep their loaded values, the rest keep what they held, and only a warning is
		// logged.
		try {
			// These locals point at the instance's own objects, so every out write below lands in
			// this PlayerDataVO.
			General general = this.general;
			Achievements achievements = this.achievements; 
			RateUsSystem rateUsSystem = this.rateUsSystem;
			WorldInfo[] worldsInfo = this.worldsInfo;
			EnergySystem energySystem = this.energySystem;
			
			// The key argument must match the one ConvertToXMLStr encrypts with for the round trip
			// to work.
			string XMLStr = SimpleAES.DecryptStringAES(XMLStrEnc, AppConfigurationScript.SCREEN_SIZE_MAX); 
							
			XmlDocument XMLDoc = new XmlDocument();
			// A null resolver stops XmlDocument from fetching external resources, such as DTDs,
			// named in the loaded text.
			XMLDoc.XmlResolver = null;
			XMLDoc.LoadXml(XMLStr);
			// If root, general or userId is missing, the element indexer yields null and InnerText
			// throws, so nothing else gets set.
			general.userId = XMLDoc["root"]["general"]["userId"].InnerText;
			GeneralUtilsScript.setBoolValue (XMLDoc ["root"] ["general"] ["firstTimeParamsSentToServer"], out general.firstTimeParamsSentToServer, general.firstTimeParamsSentToServer);
			// Backing fields are passed because a property cannot be an out argument.
			GeneralUtilsScript.setBoolValue (XMLDoc ["root"] ["general"] ["soundsEnabled"], out general.mSoundsEnabled, general.soundsEnabled);
			GeneralUtilsScript.setBoolValue (XMLDoc ["root"] ["general"] ["musicEnabled"], out general.mMusicEnabled, general.musicEnabled);
			GeneralUtilsScript.setBoolValue (XMLDoc ["root"] ["general"] ["fullVersionUnlocked"], out general.fullVersionUnlocked, general.fullVersionUnlocked);
			GeneralUtilsScript.setBoolValue (XMLDoc ["root"] ["general"] ["signinToSocialAutomatically"], out general.signinToSocialAutomatically, general.signinToSocialAutomatically);
			GeneralUtilsScript.setBoolValue (XMLDoc ["root"] ["achievements"] ["gotIntoAboutPage"], out achievements.gotIntoAboutPage, achievements.gotIntoAboutPage);
			GeneralUtilsScript.setBoolValue (XMLDoc ["root"] ["achievements"] ["completeLevel27WithoutScratch"], out achievements.completeLevel27WithoutScratch, achievements.completeLevel27WithoutScratch);
			GeneralUtilsScript.setBoolValue (XMLDoc ["root"] ["achievements"] ["explodeWithShield"], out achievements.explodeWithShield, achievements.explodeWithShield);
			GeneralUtilsScript.setBoolValue (XMLDoc ["root"] ["achievements"] ["reachedLevel60"], out achievements.reachedLevel60, achievements.reachedLevel60);
			GeneralUtilsScript.setBoolValue (XMLDoc ["root"] ["achievements"] ["allStar"], out achievements.allStar, achievements.allStar);
			GeneralUtilsScript.setBoolValue (XMLDoc ["root"] ["rateUsSystem"] ["enabled"], out rateUsSystem.enabled, rateUsSystem.enabled);   
			GeneralUtilsScript.setBoolValue (XMLDoc ["root"] ["rateUsSystem"] ["userPressedYesOnRate"], out rateUsSystem.userPressedYesOnRate, rateUsSystem.userPressedYesOnRate); 
			GeneralUtilsScript.setLonglValue(XMLDoc["root"]["rateUsSystem"]["lastTimeShown"], out rateUsSystem.lastTimeShown, rateUsSystem.lastTimeShown);
			GeneralUtilsScript.setUintlValue(XMLDoc["root"]["rateUsSystem"]["minTimeForShowDays"], out rateUsSystem.minTimeForShowDays, rateUsSystem.minTimeForShowDays);
			GeneralUtilsScript.setUintlValue(XMLDoc["root"]["rateUsSystem"]["minGamesForShow"], out rateUsSystem.minGamesForShow, rateUsSystem.minGamesForShow);
			GeneralUtilsScript.setUintlValue(XMLDoc["root"]["rateUsSystem"]["numOfGamesSinceLastShown"], out rateUsSystem.numOfGamesSinceLastShown, rateUsSystem.numOfGamesSinceLastShown);
			GeneralUtilsScript.setBoolValue (XMLDoc ["root"] ["rateUsSystem"] ["lastGameWon"], out rateUsSystem.lastGameWon, rateUsSystem.lastGameWon);
			//energy system
			GeneralUtilsScript.setBoolValue (XMLDoc ["root"] ["energy"] ["enabled"], out energySystem.enabled, energySystem.enabled);   
			GeneralUtilsScript.setUintlValue (XMLDoc ["root"] ["energy"] ["maxCount"], out energySystem.maxCount, energySystem.maxCount);   
			GeneralUtilsScript.setUintlValue (XMLDoc ["root"] ["energy"] ["fillRateMin"], out energySystem.fillRateMin, energySystem.fillRateMin);   
			GeneralUtilsScript.setUintlValue (XMLDoc ["root"] ["energy"] ["videoReward"], out energySystem.videoReward, energySystem.videoReward);   
			GeneralUtilsScript.setUintlValue (XMLDoc ["root"] ["energy"] ["currentCount"], out energySystem.currentCount, energySystem.currentCount);
			GeneralUtilsScript.setLonglValue(XMLDoc["root"]["energy"]["lastGrantTime"], out energySystem.lastGrantTime, energySystem.lastGrantTime);

			//read all worlds levels from XML
			int world = 0;
			// Worlds match worldsInfo by position: the first child fills worldsInfo[0]. More world
			// elements than Constants.NUM_OF_WORLDS make worldsInfo[world] throw; fewer leave the
			// rest at their defaults.
			foreach(XmlNode worldNode in XMLDoc["root"]["worlds"]) {
				for (int i=0; i<Constants.NUM_OF_LEVELS_IN_WORLD; ++i) {
					// Levels are also taken by position; a world with too few children makes
					// childNode null and the attribute lookup throw.
					XmlNode childNode = worldNode.ChildNodes[i];
					// A missing attribute throws on Value, but an unparsable one makes TryParse
					// store the default: numOfStars="x" stores 0 and started="x" stores false.
					int.TryParse(childNode.Attributes["numOfStars"].Value, out worldsInfo[world].levels[i].numOfStars);
					bool.TryParse(childNode.Attributes["started"].Value, out worldsInfo[world].levels[i].started);
					bool.TryParse(childNode.Attributes["usedCheckpoint"].Value, out worldsInfo[world].levels[i].usedCheckpoint);
					int.TryParse(childNode.Attributes["explodeWithShield"].Value, out worldsInfo[world].levels[i].explodeWithShield);
					int.TryParse(childNode.Attributes["minStars"].Value, out worldsInfo[world].levels[i].minStars);
				}
				world++;
			}
			
			Debug.Log ("Data loaded"); 
		}
		catch(System.Exception e) {
			// The exception is not rethrown, so the void caller cannot tell that loading stopped
			// early.
			Debug.LogWarning ("Error loading data, using default data (" + e.Message + ")"); 
		}
		
	}

	/// <summary>
	/// Builds a fresh document from current state: root holds general, achievements, rateUsSystem,
	/// energy and worlds in that order. Bools print as True or False, which bool.TryParse accepts
	/// on load since it ignores case.
	/// </summary>
	public string ConvertToXMLStr() {
		
		XmlDocument XMLDoc = new XmlDocument();
		XmlElement rootNode = (XmlElement)(XMLDoc.AppendChild(XMLDoc.CreateElement("root")));

		XmlElement generalNode = XMLDoc.CreateElement("general");			
		rootNode.AppendChild(generalNode);		
		XmlNode childNode = XMLDoc.CreateNode(XmlNodeType.Element, "dbVersion", string.Empty); 
		childNode.InnerText = this.dbVersion.ToString();
		generalNode.AppendChild(childNode);	
		
		childNode = XMLDoc.CreateNode(XmlNodeType.Element, "userId", string.Empty);	
		childNode.InnerText = this.general.userId;
		generalNode.AppendChild(childNode);	
		
		childNode = XMLDoc.CreateNode(XmlNodeType.Element, "firstTimeParamsSentToServer", string.Empty);	
		childNode.InnerText = this.general.firstTimeParamsSentToServer.ToString();
		generalNode.AppendChild(childNode);	
		
		childNode = XMLDoc.CreateNode(XmlNodeType.Element, "soundsEnabled", string.Empty);	
		childNode.InnerText = this.general.soundsEnabled.ToString();
		generalNode.AppendChild(childNode);	
		
		childNode = XMLDoc.CreateNode(XmlNodeType.Element, "musicEnabled", string.Empty);	
		childNode.InnerText = this.general.musicEnabled.ToString();
		generalNode.AppendChild(childNode);	
		
		childNode = XMLDoc.CreateNode(XmlNodeType.Element, "fullVersionUnlocked", string.Empty);	
		childNode.InnerText = this.general.fullVersionUnlocked.ToString();
		generalNode.AppendChild(childNode);	
		
		childNode = XMLDoc.CreateNode(XmlNodeType.Element, "signinToSocialAutomatically", string.Empty);	
		childNode.InnerText = this.general.signinToSocialAutomatically.ToString();
		generalNode.AppendChild(childNode);
		
		// gotIntoAboutPage is written here under general and again under achievements;
		// LoadFromString reads only the achievements copy.
		childNode = XMLDoc.CreateNode(XmlNodeType.Element, "gotIntoAboutPage", string.Empty);	
		childNode.InnerText = this.achievements.gotIntoAboutPage.ToString();
		generalNode.AppendChild(childNode);
		
		
		XmlElement achievementNode = XMLDoc.CreateElement("achievements");			
		rootNode.AppendChild(achievementNode);	
		
		childNode = XMLDoc.CreateNode(XmlNodeType.Element, "gotIntoAboutPage", string.Empty);	
		childNode.InnerText = this.achievements.gotIntoAboutPage.ToString();
		achievementNode.AppendChild(childNode);	
		
		childNode = XMLDoc.CreateNode(XmlNodeType.Element, "completeLevel27WithoutScratch", string.Empty);	
		childNode.InnerText = this.achievements.completeLevel27WithoutScratch.ToString();
		achievementNode.AppendChild(childNode);
		
		childNode = XMLDoc.CreateNode(XmlNodeType.Element, "explodeWithShield", string.Empty);	
		childNode.InnerText = this.achievements.explodeWithShield.ToString();
		achievementNode.AppendChild(childNode);	
		
		childNode = XMLDoc.CreateNode(XmlNodeType.Element, "reachedLevel60", string.Empty);	
		childNode.InnerText = this.achievements.reachedLevel60.ToString();
		achievementNode.AppendChild(childNode);	

		childNode = XMLDoc.CreateNode(XmlNodeType.Element, "allStar", string.Empty);	
		childNode.InnerText = this.achievements.allStar.ToString();
		achievementNode.AppendChild(childNode);	

		XmlElement rateUsSystemNode = XMLDoc.CreateElement("rateUsSystem");			
		rootNode.AppendChild(rateUsSystemNode);	
		
		childNode = XMLDoc.CreateNode(XmlNodeType.Element, "enabled", string.Empty);	
		childNode.InnerText = this.rateUsSystem.enabled.ToString();
		rateUsSystemNode.AppendChild(childNode);	
		
		childNode = XMLDoc.CreateNode(XmlNodeType.Element, "userPressedYesOnRate", string.Empty);	
		childNode.InnerText = this.rateUsSystem.userPressedYesOnRate.ToString();
		rateUsSystemNode.AppendChild(childNode);	
		
		childNode = XMLDoc.CreateNode(XmlNodeType.Element, "lastTimeShown", string.Empty);	
		childNode.InnerText = this.rateUsSystem.lastTimeShown.ToString();
		rateUsSystemNode.AppendChild(childNode);	
		
		childNode = XMLDoc.CreateNode(XmlNodeType.Element, "minTimeForShowDays", string.Empty);	
		childNode.InnerText = this.rateUsSystem.minTimeForShowDays.ToString();
		rateUsSystemNode.AppendChild(childNode);	

		childNode = XMLDoc.CreateNode(XmlNodeType.Element, "minGamesForShow", string.Empty);	
		childNode.InnerText = this.rateUsSystem.minGamesForShow.ToString();
		rateUsSystemNode.AppendChild(childNode);	
	
		childNode = XMLDoc.CreateNode(XmlNodeType.Element, "numOfGamesSinceLastShown", string.Empty);	
		childNode.InnerText = this.rateUsSystem.numOfGamesSinceLastShown.ToString();
		rateUsSystemNode.AppendChild(childNode);	
		
		childNode = XMLDoc.CreateNode(XmlNodeType.Element, "lastGameWon", string.Empty);	
		childNode.InnerText = this.rateUsSystem.lastGameWon.ToString();
		rateUsSystemNode.AppendChild(childNode);	
		
		XmlElement energySystemNode = XMLDoc.CreateElement("energy");			
		rootNode.AppendChild(energySystemNode);	
		
		childNode = XMLDoc.CreateNode(XmlNodeType.Element, "enabled", string.Empty);	
		childNode.InnerText = this.energySystem.enabled.ToString();
		energySystemNode.AppendChild(childNode);	
		
		childNode = XMLDoc.CreateNode(XmlNodeType.Element, "maxCount", string.Empty);	
		childNode.InnerText = this.energySystem.maxCount.ToString();
		energySystemNode.AppendChild(childNode);	
		
		childNode = XMLDoc.CreateNode(XmlNodeType.Element, "fillRateMin", string.Empty);	
		childNode.InnerText = this.energySystem.fillRateMin.ToString();
		energySystemNode.AppendChild(childNode);	
		
		childNode = XMLDoc.CreateNode(XmlNodeType.Element, "videoReward", string.Empty);	
		childNode.InnerText = this.energySystem.videoReward.ToString();
		energySystemNode.AppendChild(childNode);	
		
		childNode = XMLDoc.CreateNode(XmlNodeType.Element, "currentCount", string.Empty);	
		childNode.InnerText = this.energySystem.currentCount.ToString();
		energySystemNode.AppendChild(childNode);	
		
		childNode = XMLDoc.CreateNode(XmlNodeType.Element, "lastGrantTime", string.Empty);	
		childNode.InnerText = this.energySystem.lastGrantTime.ToString();
		energySystemNode.AppendChild(childNode);	
		
		//save all worlds levels in XML
		XmlElement worldsNode = XMLDoc.CreateElement("worlds");			
		rootNode.AppendChild(worldsNode);	
		// Writes exactly Constants.NUM_OF_WORLDS worlds of Constants.NUM_OF_LEVELS_IN_WORLD levels
		// in index order, the positional layout LoadFromString expects.
		for (int world=0; world<Constants.NUM_OF_WORLDS; ++world) {
			XmlElement worldNode = XMLDoc.CreateElement("world");			
			worldsNode.AppendChild(worldNode);	
			
			for (int i=0; i<Constants.NUM_OF_LEVELS_IN_WORLD; ++i) {
				// LoadFromString finds these attributes by name, so their order can change but
				// their names cannot.
				childNode = XMLDoc.CreateNode(XmlNodeType.Element, "level", string.Empty);	 
				XmlAttribute numOfStarsAttr = XMLDoc.CreateAttribute("numOfStars");
				numOfStarsAttr.Value = this.worldsInfo[world].levels[i].numOfStars.ToString();
				XmlAttribute startedAttr = XMLDoc.CreateAttribute("started");
				startedAttr.Value = this.worldsInfo[world].levels[i].started.ToString();
				XmlAttribute usedCheckpointAttr = XMLDoc.CreateAttribute("usedCheckpoint");
				usedCheckpointAttr.Value = this.worldsInfo[world].levels[i].usedCheckpoint.ToString();
				XmlAttribute explodeWithShieldAttr = XMLDoc.CreateAttribute("explodeWithShield");
				explodeWithShieldAttr.Value = this.worldsInfo[world].levels[i].explodeWithShield.ToString();
				XmlAttribute minStarsAttr = XMLDoc.CreateAttribute("minStars");
				minStarsAttr.Value = this.worldsInfo[world].levels[i].minStars.ToString();
				childNode.Attributes.Append(numOfStarsAttr);
				childNode.Attributes.Append(startedAttr);
				childNode.Attributes.Append(usedCheckpointAttr);
				childNode.Attributes.Append(explodeWithShieldAttr);
				childNode.Attributes.Append(minStarsAttr);
				worldNode.AppendChild(childNode);
			}
		}
		return SimpleAES.EncryptStringAES(XMLDoc.OuterXml, AppConfigurationScript.SCREEN_SIZE_MAX);
	}

	// ___________________________ Classes

	public class EnergySystem {
		/// <summary>
		/// Defaults start the counter full, currentCount equal to maxCount at 10; all six fields
		/// round-trip through the energy element.
		/// </summary>
		public bool enabled = true;
		public uint maxCount = 10;
		public uint fillRateMin= 4;
		public uint videoReward= 10;
		public uint currentCount= 10;
		public long lastGrantTime= 0;
	}

	public class Achievements {
		public bool gotIntoAboutPage = false;
		public bool completeLevel27WithoutScratch = false;
		public bool explodeWithShield = false;
		public bool reachedLevel60 = false;
		public bool allStar = false;
	}

	/// <summary>
	/// lastTimeShown is a long and the three counters are uint, matching the setLonglValue and
	/// setUintlValue calls used on load.
	/// </summary>
	public class RateUsSystem {
		public bool enabled = true;
		public bool userPressedYesOnRate = false;
		public long lastTimeShown = 0;
		public uint minTimeForShowDays = 1;
		public uint minGamesForShow = 10;
		public uint numOfGamesSinceLastShown = 0;
		public bool lastGameWon = false;
	}

	/// <summary>
	/// gyroEnabled, currentWorld and currentLevel are neither written nor read by PlayerDataVO, so
	/// each construction resets them to true, 0 and 0.
	/// </summary>
	public class General {
		public bool firstTimeParamsSentToServer = false;
		public string userId = string.Empty;
		public bool fullVersionUnlocked = false;
		/// <summary>
		/// Public so LoadFromString can pass it as an out argument; soundsEnabled below reads and
		/// writes this same field.
		/// </summary>
		public bool mSoundsEnabled = true;
		public bool signinToSocialAutomatically = true;
		public bool mMusicEnabled = true;
		public bool gyroEnabled = true;
		
		public bool soundsEnabled {
			get { return mSoundsEnabled; }
			set { mSoundsEnabled = value; }
		}
		
		public bool musicEnabled {
			get { return mMusicEnabled; }
			set { mMusicEnabled = value; }
		}
		
		public int currentWorld;
		public int currentLevel;
	}
	
	/// <summary>
	/// Filling every slot here lets code index levels below Constants.NUM_OF_LEVELS_IN_WORLD
	/// without null checks.
	/// </summary>
	public class WorldInfo {
		public LevelInfo[] levels;
		
		public WorldInfo() {
			levels = new LevelInfo[Constants.NUM_OF_LEVELS_IN_WORLD];
			for (int i=0; i<Constants.NUM_OF_LEVELS_IN_WORLD; ++i) {
				levels[i] = new LevelInfo();
			}
		}
	}
	
	public class LevelInfo {
		public int numOfStars = 0;
		public bool started = false;
		public bool usedCheckpoint = false;
		public int explodeWithShield = 0;
		public int minStars = 0;
	}	
}
