/*
 * Keeps the player's progress as static state: tokens, XP and level, score and high score, powerup
 * stocks, earned and purchased characters, present timing, kill and wave counters, and a bitmask
 * of one-off flags. Gameplay code changes this state through small static helpers. Purchase
 * receipts reach it through ApplyPurchase. ApplyAchievements and AddPrizeCollected push the
 * counters to Achievements. Load reads a binary save through Persist, calls ResetData if that
 * fails, and migrates old PlayerPrefs keys when they exist; until Load runs, the fields hold their
 * initializer defaults. Save writes the fields in a fixed order that Load_v_0_X reads back in the
 * same order, so the two must change together.
 */
using System;

public class GameData{
	public GameData() {}

	/// <summary>
	/// Each member is a separate bit, so several can be set at once in the single uint flags field,
	/// which is saved as one word.
	/// </summary>
	[Flags]
	public enum GameFlag : uint {
		None = 0,
		BombTipShown = 1 << 0,
		Pickup_1_Used = 1 << 1,
		Pickup_2_Used = 1 << 2,
		Pickup_3_Used = 1 << 3,
		FirstGamePlayed = 1 << 4,
	}

	public static int playerTokens = 0;
	public static int playerXP = 0;
	public static int playerLevel = 0;

	public static void AddToken() {
		playerTokens++;
	}

	public static void AddTokens(int tokens) {
		playerTokens += tokens;
	}
	
	
	/// <summary>
	/// Sizes powerupCount and sets how many leading PRODUCT_ID_POWERUP entries map one-to-one onto
	/// a powerup slot; the entry after them applies to every slot.
	/// </summary>
	private const int NUM_POWERUPS = 4;
	private const int POWERUP_COUNT_DEFAULT = 3;
	
	public const int DEFAULT_CHARACTER = 9;
	
	/// <summary>
	/// Written at both the start and the end of the save stream; loading fails when either copy
	/// does not match.
	/// </summary>
	private const uint MAGIC_NONCE = 0xD0D0F00D;
	private const ushort VERSION_MAJOR = 0;
	/// <summary>
	/// LoadData accepts saves up to this minor version, and each field added under a new minor
	/// needs a matching versionMinor check in Load_v_0_X.
	/// </summary>
	private const ushort VERSION_MINOR = 4;
	
	/// <summary>
	/// Absolute path of the Android files directory, filled in by the first GetSaveGamePath call
	/// and reused after that.
	/// </summary>
	internal static string androidSavePath = null;
	
	
	private static int[] powerupCount = new int[NUM_POWERUPS] { POWERUP_COUNT_DEFAULT, POWERUP_COUNT_DEFAULT, POWERUP_COUNT_DEFAULT, POWERUP_COUNT_DEFAULT };
	
	/// <summary>
	/// Score of the current run: only AddPoints raises it, ResetScore clears it, and SaveData does
	/// not write it.
	/// </summary>
	private static int score = 0;
	public static float scoreMultiplier = 1.0f;
	public static bool highScoreBeat = false;
	public static int waveReached = 0;
	public static bool topWaveBeat = false;
	
	
	public static int highScore = 0;
	public static int topWave = 0;
	
	
	/// <summary>
	/// Bitmask of GameFlag values, accessed through GetFlag, SetFlag and ClearFlag.
	/// </summary>
	private static uint flags = 0;
	
	private static int characterIndex = DEFAULT_CHARACTER;
	
	private static int backgroundIndex = DEFAULT_CHARACTER;
	
	//always unlock default character
	private static int charactersUnlocked = (1 << DEFAULT_CHARACTER);
	
	private static int presentsCollected = 0;
	
	/// <summary>
	/// UTC time of the last present; TimeToNextPresent counts six hours from this time.
	/// </summary>
	private static DateTime presentLastAwardedTime = DateTime.UtcNow;
	
	private static int prizesCollected = 0;
	private static int waves = 0;
	/// <summary>
	/// One counter per TrackedKillType, indexed by casting the enum value to int.
	/// </summary>
	private static int[] kills = new int[(int)TrackedKillType.Count];
	
	/// <summary>
	/// One bit per character bought by in-app purchase, set by ApplyNonConsumable and ORed with
	/// charactersUnlocked in GetCharacterUnlocked; SaveData does not write it, so it exists only in
	/// memory.
	/// </summary>
	private static int charactersIAP = 0;
	
	/// <summary>
	/// A product id's position in this array is the character index used by the unlock bitmasks.
	/// </summary>
	private static string[] PRODUCT_ID_CHARACTER = new string[(int)TrackedCharacter.Count] {
		"beaver",     "fairy",   "spaceballer", "frankenstein",
		"grumpycat",  "hippie",  "invader",     "knight",
		"mexican",    "monkey",  "ninja",       "skeleton", 
		"unicorn",    "viking",
	};
	
	private static string[] PRODUCT_ID_POWERUP = new string[NUM_POWERUPS+1] {
		"laserboost", "rapidfire", "slowtime", "watertopup", "megapack",
	};
	
	/// <summary>
	/// True only when every bit of flag is set; GameFlag.None has no bits, so it always returns
	/// true.
	/// </summary>
	public static bool GetFlag(GameFlag flag){
		return (flags & (uint)flag) == (uint)flag;
	}

	public static void SetFlag(GameFlag flag){
		flags |= (uint)flag;
	}
	
	public static void ClearFlag(GameFlag flag){
		flags &= ~(uint)flag;
	}

	public static void SetFlag(GameFlag flag, bool state){
		if(state) {
			SetFlag(flag);
		} else {
			ClearFlag(flag);
		}
	}
	
	public static int GetScore() {
		return score;
	}
	
	public static void ResetScore() {
		score = 0;
		highScoreBeat = false;
		waveReached = 0;
		topWaveBeat = false;
	}
	
	/// <summary>
	/// Scales points by scoreMultiplier and truncates toward zero: 7 points at 1.5 gives 10. The
	/// same amount goes to both score and XP. The level rises by at most one per call, even if XP
	/// passes several thresholds, and stops rising once playerLevel reaches the length of
	/// LevelTable.levelXP.
	/// </summary>
	public static void AddPoints(int points) {
		int effectivePoints = (int)(points * scoreMultiplier);
		score += effectivePoints;
		
		playerXP += effectivePoints;
		
		if(score > highScore) {
			highScoreBeat = true;
			highScore = score;
		}
		if(playerLevel < LevelTable.levelXP.Length && playerXP >= LevelTable.levelXP[playerLevel]){
			playerLevel++;
		}
	}
	
	/// <summary>
	/// topWaveBeat is set only when the new wave is strictly higher than the previous best;
	/// equalling it does not count.
	/// </summary>
	public static void SetWaveReached(int newWave) {
		waveReached = newWave;
		
		if(waveReached > topWave) {
			topWave = waveReached;
			topWaveBeat = true;
		}
	}
	
	public static void IncreaseMultiplier(float amount) {
		scoreMultiplier += amount;
	}
	
	public static void LoseMultiplier() {
		scoreMultiplier = 1;
	}
	
	/// <summary>
	/// type indexes powerupCount directly, so it must be between 0 and NUM_POWERUPS-1.
	/// </summary>
	public static int GetPowerupCount(int type) {
		return powerupCount[type];
	}
	
	/// <summary>
	/// No lower bound is applied, so repeated calls can push the count below zero.
	/// </summary>
	public static void ConsumePowerup(int type) {
		powerupCount[type]--;
	}
	
	public static void SetBombTipShown() {
		SetFlag(GameFlag.BombTipShown);
	}
	
	public static bool GetBombTipShown() {
		return GetFlag(GameFlag.BombTipShown);
	}
	
	/// <summary>
	/// Masking the index to 0–31 keeps the shift within the int's 32 bits, so index 33 sets the
	/// same bit as index 1.
	/// </summary>
	public static void SetCharacterUnlocked(int index) {
		charactersUnlocked |= 1 << (index & 31);
	}
	
	/// <summary>
	/// True when the bit is set in either the earned mask or the purchased mask.
	/// </summary>
	public static bool GetCharacterUnlocked(int index) {
		return ((charactersIAP | charactersUnlocked) & (1 << index)) != 0;
	}
	
	public static void SetCharacter(int index) {
		characterIndex = index;
	}
	
	/// <summary>
	/// Falls back to index 0 when the stored character has no bit in either mask.
	/// </summary>
	public static int GetCharacter() {
		if(!GetCharacterUnlocked(characterIndex)) {
			return 0;
		}
		return characterIndex;
	}
	
	public static void SetBackground(int index) {
		backgroundIndex = index;
	}
	
	public static int GetBackground() {
		if(!GetCharacterUnlocked(characterIndex)) {
			return 0;
		}
		return backgroundIndex;
	}
	
	public static void SetPresentCollected() {
		presentLastAwardedTime = DateTime.UtcNow;
		presentsCollected++;
	}
	
	/// <summary>
	/// Returns zero before the first present. After that it returns six hours past the last award
	/// minus now: a present collected at 10:00 UTC leaves 3 hours at 13:00. The result goes
	/// negative once the six hours have passed.
	/// </summary>
	public static TimeSpan TimeToNextPresent() {
		if(presentsCollected == 0) {
			return TimeSpan.Zero;
		}
		return presentLastAwardedTime.AddHours(6.0).Subtract(DateTime.UtcNow);
	}
	
	public static int GetPresentsCollected() {
		return presentsCollected;
	}

	/// <summary>
	/// The same running count is checked against thresholds 1, 5 and 10, so each tier tracks its
	/// progress on its own.
	/// </summary>
	public static void AddPrizeCollected(){
		prizesCollected++;
		Achievements.SetProgress(AchievmentId.unlockbronze,   prizesCollected, 1);
		Achievements.SetProgress(AchievmentId.unlocksilver,   prizesCollected, 5);
		Achievements.SetProgress(AchievmentId.unlockgold,     prizesCollected, 10);
		Achievements.ReportAll();
	}
	public static void AddWave(){
		waves++;
	}
	public static void AddKill(TrackedKillType type){
		kills[(int)type]++;
	}

	/// <summary>
	/// Reports the wave total and each tracked kill type against three tier thresholds. The
	/// counters change only through AddWave and AddKill, so this reports whatever they hold at the
	/// time of the call.
	/// </summary>
	public static void ApplyAchievements(){
		Achievements.SetProgress(AchievmentId.wavebronze,   waves, 20);
		Achievements.SetProgress(AchievmentId.wavesilver,   waves, 100);
		Achievements.SetProgress(AchievmentId.wavegold,     waves, 500);

		Achievements.SetProgress(AchievmentId.spungebronze, kills[(int)TrackedKillType.InsideOut], 200);
		Achievements.SetProgress(AchievmentId.spungesilver, kills[(int)TrackedKillType.InsideOut], 500);
		Achievements.SetProgress(AchievmentId.spungegold  , kills[(int)TrackedKillType.InsideOut], 1000);

		Achievements.SetProgress(AchievmentId.armorbronze,  kills[(int)TrackedKillType.Armored],   100);
		Achievements.SetProgress(AchievmentId.armorsilver,  kills[(int)TrackedKillType.Armored],   250);
		Achievements.SetProgress(AchievmentId.armorgold  ,  kills[(int)TrackedKillType.Armored],   500);

		Achievements.SetProgress(AchievmentId.suckerbronze, kills[(int)TrackedKillType.Sucker],    25);
		Achievements.SetProgress(AchievmentId.suckersilver, kills[(int)TrackedKillType.Sucker],    50);
		Achievements.SetProgress(AchievmentId.suckergold  , kills[(int)TrackedKillType.Sucker],    100);

		Achievements.SetProgress(AchievmentId.motherbronze, kills[(int)TrackedKillType.Mother],    10);
		Achievements.SetProgress(AchievmentId.mothersilver, kills[(int)TrackedKillType.Mother],    20);
		Achievements.SetProgress(AchievmentId.mothergold  , kills[(int)TrackedKillType.Mother],    50);

		Achievements.SetProgress(AchievmentId.airbronze  , kills[(int)TrackedKillType.Air],        50);
		Achievements.SetProgress(AchievmentId.airsilver  , kills[(int)TrackedKillType.Air],        100);
		Achievements.SetProgress(AchievmentId.airgold    , kills[(int)TrackedKillType.Air],        500);

		Achievements.ReportAll();
	}
	
	public static string GetCharacterProductId(int index) {
		return PRODUCT_ID_CHARACTER[index];
	}
	
	public static bool HasInAppPurchasedAnyCharacter() {
		return charactersIAP != 0;
	}
	
	public static bool IsConsumable(string product_id) {
		return Array.IndexOf(PRODUCT_ID_POWERUP, product_id) >= 0;
	}
	
	/// <summary>
	/// A receipt is consumable when its id is in PRODUCT_ID_POWERUP, and a quantity of 0 is treated
	/// as 1. The first receipt is written to consumables.json on its own and later ones are
	/// prefixed with a comma, so the file holds comma-separated JSON objects with no enclosing
	/// brackets. Any exception from the file write is caught and dropped; by then the purchase has
	/// already been applied.
	/// </summary>
	public static void ApplyPurchase(IAP.InAppPurchaseReceipt receipt) {
		if(IsConsumable(receipt.product_id)) {
			ApplyConsumable(receipt.product_id, receipt.quantity != 0 ? receipt.quantity : 1);
			
			try {
				string str = receipt.ToJson();
				string fn = UnityEngine.Application.persistentDataPath + "/consumables.json";
				if(!System.IO.File.Exists(fn)) {
					System.IO.File.WriteAllText(fn, str);
				} else {
					System.IO.File.AppendAllText(fn, "," + str);
				}
			} catch {}
			
		} else {
			ApplyNonConsumable(receipt.product_id);
		}
	}
	
	/// <summary>
	/// Quantity 2 of "rapidfire" (index 1) adds 100 to powerupCount[1], while the pack at index
	/// NUM_POWERUPS adds 200 to each of the four slots. Unknown ids return without saving;
	/// otherwise Save runs at once so the grant is stored.
	/// </summary>
	public static void ApplyConsumable(string product_id, long quantity) {
		int i = Array.IndexOf(PRODUCT_ID_POWERUP, product_id);
		if(i < 0){
			return;
		}
		if(i < NUM_POWERUPS) {
			powerupCount[i] += 50 * (int)quantity;
		} else {
			for(int j=0; j<NUM_POWERUPS; j++) {
				powerupCount[j] += 100 * (int)quantity;
			}
		}
		Save();
	}
	
	/// <summary>
	/// If the bought character is the current selection and a CharacterSelection instance exists,
	/// the character is selected again so the screen shows the unlock.
	/// </summary>
	public static void ApplyNonConsumable(string product_id) {
		int i = Array.IndexOf(PRODUCT_ID_CHARACTER, product_id);
		if(i >= 0){
			charactersIAP |= 1 << (i & 31);
		}
		if(i == characterIndex && CharacterSelection.instance != null) {
			CharacterSelection.instance.SelectIndexedCharacter(characterIndex);
		}
	}
	
	/// <summary>
	/// Asks the current Android activity through JNI for its files directory; the using blocks
	/// release the Java references.
	/// </summary>
	private static string GetSaveGamePath(){
		if(androidSavePath == null){
			using (var actClass = new UnityEngine.AndroidJavaClass("com.unity3d.player.UnityPlayer")){
				using (var activity = actClass.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity")){
					using (var context = activity.Call<UnityEngine.AndroidJavaObject>("getFilesDir")){
						androidSavePath = context.Call<string>("getAbsolutePath");
					}
				}
			}
		}
		return androidSavePath;
	}
	
	/// <summary>
	/// Passes savegame.dat together with its .tmp and .old companion paths to Persist, with
	/// SaveData as the writer; the elapsed time is only logged.
	/// </summary>
	public static bool Save() {
		System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
		string path = GetSaveGamePath() + "/savegame";
		bool save_ok = Persist.SaveDataWithBackup(path + ".dat", path + ".tmp", path + ".old", SaveData, true);
		UnityEngine.Debug.Log("GameData.Save completed in " + sw.ElapsedMilliseconds + "ms");
		return save_ok;
	}
	
	/// <summary>
	/// On failure, ResetData clears everything first. If the old PlayerPrefs key Player_Tokens
	/// exists, the old values are read over the reset state and saved in binary form, and the call
	/// reports success.
	/// </summary>
	public static bool Load() {
		System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
		string path = GetSaveGamePath() + "/savegame";
		bool load_ok = Persist.LoadDataOrBackup(path + ".dat", path + ".tmp", path + ".old", LoadData, true);
		UnityEngine.Debug.Log("GameData.Load completed in " + sw.ElapsedMilliseconds + "ms");
		if (!load_ok) {
			ResetData();
		}
		
		if(!load_ok && UnityEngine.PlayerPrefs.HasKey("Player_Tokens")) {
			UnityEngine.Debug.Log("GameData.Load updating legacy data...");
			LoadPlayerData();
			Save();
			return true;
		}
		
		return load_ok;
	}
	
	
	/// <summary>
	/// The order and width of these writes define the save format. Both indices are written as
	/// ushort, so values above 65535 lose their high bits.
	/// </summary>
	private static void SaveData(System.IO.Stream output) {
		System.IO.BinaryWriter bout = new System.IO.BinaryWriter(output);
		
		//write header
		bout.Write(MAGIC_NONCE);
		bout.Write(VERSION_MAJOR);
		bout.Write(VERSION_MINOR);
		bout.Write(flags);
		
		bout.Write(playerTokens);
		
		for(int i=0; i<NUM_POWERUPS; i++) {
			bout.Write(powerupCount[i]);
		}
		
		bout.Write(highScore);
		bout.Write(topWave);
		
		bout.Write((ushort)backgroundIndex);
		bout.Write((ushort)characterIndex);
		bout.Write(charactersUnlocked);

		bout.Write(presentsCollected);
		// Only the ticks are stored; Load_v_0_X rebuilds the value as UTC.
		bout.Write(presentLastAwardedTime.Ticks);

		bout.Write(prizesCollected);
		bout.Write(waves);
		for(int i=0; i<(int)TrackedKillType.Count; i++){
			bout.Write(kills[i]);
		}
		bout.Write(playerXP);
		
		//write footer
		bout.Write(MAGIC_NONCE);
	}
	
	/// <summary>
	/// Accepts major version 0 with any minor up to VERSION_MINOR: 0.2 loads, while 0.5 or 1.0 is
	/// rejected.
	/// </summary>
	private static bool LoadData(System.IO.Stream input) {
		System.IO.BinaryReader bin = new System.IO.BinaryReader(input);
		
		//load header
		uint nonce = bin.ReadUInt32();
		if(nonce != MAGIC_NONCE){
			UnityEngine.Debug.Log("BAD MAGIC_NONCE: 0x"+nonce.ToString("X8"));
			return false;
		}
		
		ushort versionMajor = bin.ReadUInt16();
		ushort versionMinor = bin.ReadUInt16();
		
		if(versionMajor == 0 && versionMinor <= VERSION_MINOR) {
			return Load_v_0_X(bin, versionMajor, versionMinor);
		}
		
		UnityEngine.Debug.Log("BAD SAVEGAME VERSION: " + versionMajor + "." + versionMinor);
		return false;
	}
	
	/// <summary>
	/// Fields missing from older minor versions keep the values they had before the call: powerups
	/// before minor 3, topWave before 1, the prize, wave and kill counters before 2, and XP before
	/// 4. Fields are assigned as they are read, so a failed footer check still leaves them changed.
	/// </summary>
	private static bool Load_v_0_X(System.IO.BinaryReader bin, ushort versionMajor, ushort versionMinor) {
		int i;
		
		flags = bin.ReadUInt32();
		
		playerTokens = bin.ReadInt32();
		
		if(versionMinor >= 3) {
			for(i=0; i<NUM_POWERUPS; i++) {
				powerupCount[i] = bin.ReadInt32();
			}
		}
		
		highScore = bin.ReadInt32();
		if(versionMinor >= 1) {
			topWave = bin.ReadInt32();
		}
		
		backgroundIndex = bin.ReadUInt16();
		characterIndex = bin.ReadUInt16();
		charactersUnlocked = bin.ReadInt32();
		
		presentsCollected = bin.ReadInt32();
		presentLastAwardedTime = new DateTime(bin.ReadInt64(), DateTimeKind.Utc);
		
		if(versionMinor >= 2) {
			prizesCollected = bin.ReadInt32();
			waves = bin.ReadInt32();
			for(i=0; i<(int)TrackedKillType.Count; i++){
				kills[i] = bin.ReadInt32();
			}
		}
		
		// Player XP exists only from minor 4; the level follows from it.
		if(versionMinor >= 4) {
			playerXP = bin.ReadInt32();
			playerLevel = LevelTable.GetLevelForXP(playerXP);
		}
		
		//load footer
		uint nonce = bin.ReadUInt32();
		if(nonce != MAGIC_NONCE){
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Reads the old PlayerPrefs keys. The level is recomputed from XP, so the stored Player_Level
	/// key is deleted.
	/// </summary>
	public static void LoadPlayerData() {
		playerTokens = UnityEngine.PlayerPrefs.GetInt("Player_Tokens", 0);
		playerXP = UnityEngine.PlayerPrefs.GetInt("Player_XP", 0);
		playerLevel = LevelTable.GetLevelForXP(playerXP);
		UnityEngine.PlayerPrefs.DeleteKey("Player_Level");
		
		highScore = UnityEngine.PlayerPrefs.GetInt("Player_HighScore", 0);
		SetFlag(GameFlag.BombTipShown, (0 != UnityEngine.PlayerPrefs.GetInt("Player_BombTipShown", 0)));
		
		backgroundIndex = UnityEngine.PlayerPrefs.GetInt("BackgroundIndex", 0);
		characterIndex = UnityEngine.PlayerPrefs.GetInt("CharacterIndex", 0);
		
		charactersUnlocked = UnityEngine.PlayerPrefs.GetInt("CharactersUnlocked", 1);
		
		if(UnityEngine.PlayerPrefs.HasKey("presentLastAwardedTime")) {
			// DateTime.Parse and the ToString call below both use the current culture's format.
			presentLastAwardedTime = DateTime.Parse(UnityEngine.PlayerPrefs.GetString("presentLastAwardedTime"));
		} else {
			//first time playing -- give first present immediately
			UnityEngine.PlayerPrefs.SetString("presentLastAwardedTime", presentLastAwardedTime.ToString());
		}
		presentsCollected = UnityEngine.PlayerPrefs.GetInt("presentsCollected", 0);
	}

	/// <summary>
	/// Restores the same defaults as the field initializers. score, waveReached, topWaveBeat and
	/// scoreMultiplier are left as they are; ResetScore covers the first three.
	/// </summary>
	public static void ResetData(){
		flags                   = 0;
		playerTokens            = 0;
		playerXP                = 0;
		playerLevel             = 0;
		powerupCount            = new int[NUM_POWERUPS] { POWERUP_COUNT_DEFAULT, POWERUP_COUNT_DEFAULT, POWERUP_COUNT_DEFAULT, POWERUP_COUNT_DEFAULT };
		highScore               = 0;
		topWave                 = 0;
		highScoreBeat           = false;
		characterIndex          = DEFAULT_CHARACTER;
		backgroundIndex         = DEFAULT_CHARACTER;
		charactersUnlocked      = (1 << DEFAULT_CHARACTER);
		presentLastAwardedTime  = DateTime.UtcNow;
		presentsCollected       = 0;
		prizesCollected         = 0;
		waves                   = 0;
		for(int i=0; i<(int)TrackedKillType.Count; i++){
			kills[i]              = 0;
		}
	}
}
