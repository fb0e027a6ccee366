using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using MiniJSON;

/// <summary>
/// Purchase packs.
/// 
/// Public API to manage the purchase packs.
/// 
/// All packs are JSON files that are signed using a 2048 bit RSA key.
/// Any modified JSON boot should be rejected. As a security element a segmented and obscured version of the key
/// is base into the executable. This limits the easyest way to modify the code, the key, and the packs to be broke
/// all three elements rather than just one.
/// 
/// 
/// Pack format:
/// 
/// 256 bytes: RSA SHA1 signature of the received JSON file using provided public key.
/// variable bytes: JSON file containing the purchase pack.
/// </summary>
public class PurchasePacks {

	/// <summary>
	/// Pack information.
	/// </summary>
	public class Pack
	{
		public string productID;					// The product ID of this pack.
		public string[] productIDs;					// The list of store prduct IDs that are contained in this pack.
		private DateTime validFrom;					// If the pack is within a purchasing period the pack start date should be set.
		private DateTime validTo;					// If the pack is within a purchasing period the pack end date should be set.
		private bool usingDate = false;				// If the pack start and end dates are set this is true.
		public string title;						// The name of the pack.
		public string description;					// The description of the pack.
		public string spriteUrl;					// The sprite URL to the logo image.
		public byte[] raw;							// The raw data of the pack in it's current on disk form.

		/// <summary>
		/// Determines whether this instance is valid on the specified utcDateTime.
		/// </summary>
		/// <returns><c>true</c> if this instance is valid on the specified utcDateTime; otherwise, <c>false</c>.</returns>
		/// <param name="utcDateTime">UTC date time.</param>
		public bool isValidOn( DateTime utcDateTime )
		{
			// && binds tighter than ||, so an undated pack is always valid; otherwise both bounds
			// are exclusive, and a pack is not valid at exactly validFrom or validTo.
			return !usingDate || utcDateTime > validFrom && utcDateTime < validTo;
		}

		/// <summary>
		/// Is the pack valid now.
		/// </summary>
		/// <returns><c>true</c> if this instance is valid; otherwise, <c>false</c>.</returns>
		public bool isValid()
		{
			return isValidOn( System.DateTime.UtcNow );
		}

		public void SetValidPeriod( DateTime start, DateTime end )
		{
			validFrom = start;
			validTo = end;
			usingDate = true;
		}

	};

	/// <summary>
	/// File cache used to store downloaded packs.
	/// </summary>
	private static readonly DownloadCache fileCache = new DownloadCache( "PurchasePacks", false, -1, -1 );

	/// <summary>
	/// The image cache.
	/// </summary>
	private static readonly DownloadCache imageCache = new DownloadCache( "PurchasePacksImages", true, 5, -1 );

	private static Dictionary<string, Pack> packs = new Dictionary<string, Pack>();
	// Item lookup into packs.
	private static Dictionary<string, Dictionary<string, Pack>> itemsInPacks;

	/// <summary>
	/// Gets all known packs.
	/// </summary>
	/// <returns>The all packs.</returns>
	public static Pack[] GetAllPacks()
	{
		Pack[] allPacks = new Pack[packs.Values.Count];
		packs.Values.CopyTo( allPacks, 0 );
		return allPacks;
	}

	/// <summary>
	/// Filters on the current UTC time, so the result can change between calls without any pack
	/// being added or removed.
	/// </summary>
	public static Pack[] GetAllValidPacks()
	{
		List<Pack> validPacks = new List<Pack>( packs.Values.Count );
		Pack[] availablePacks = GetAllPacks();
		for( int i = 0; i < availablePacks.Length; ++i )
		{
			if( availablePacks[ i ].isValid() )
				validPacks.Add( availablePacks[ i ] );
		}
		return validPacks.ToArray();
	}

	/// <summary>
	/// Gets the pack identifiers.
	/// </summary>
	/// <returns>The pack identifiers.</returns>
	public static string[] GetPackIDs()
	{
		string[] IDs = new string[packs.Keys.Count];
		packs.Keys.CopyTo( IDs, 0 );
		return IDs;
	}

	/// <summary>
	/// Loads all packs from cache.
	/// </summary>
	public static void LoadAllFromCache()
	{
		DownloadCache.Download[] availableFiles = fileCache.getfiles;
		// Both lookups are rebuilt from scratch, so packs added before this call are dropped.
		packs = new Dictionary<string, Pack>( availableFiles.Length );
		itemsInPacks = new Dictionary<string, Dictionary<string, Pack>>();

		for( int i = 0; i < availableFiles.Length; ++i )
		{
			try
			{
				// A pack that fails to read, verify or parse is skipped silently. A null from
				// ParsePack throws inside AddPack and is swallowed here. A duplicate productID
				// also throws here, so the first file read keeps the ID.
				AddPack( ParsePack( System.IO.File.ReadAllBytes( availableFiles[ i ].filename ) ) );
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Adds a pack.
	/// </summary>
	/// <param name="pack">Pack.</param>
	public static void AddPack( Pack pack )
	{
		// Dictionary.Add throws on a duplicate productID before the item index is touched, so a
		// rejected pack leaves itemsInPacks unchanged.
		packs.Add( pack.productID, pack );

		for( int i = 0; i < pack.productIDs.Length; ++i )
		{
			string current = pack.productIDs[ i ];
			Dictionary<string, Pack> packList = null;
			if( !itemsInPacks.TryGetValue( current, out packList ) )
			{
				// A new inner map is created on first sight of an item ID. The inner map is keyed
				// by pack ID, so adding the same pack twice for one item stays a single entry.
				itemsInPacks[ current ] = packList = new Dictionary<string, Pack>();
			}
			packList[ pack.productID ] = pack;
		}
	}

	/// <summary>
	/// Removes a pack.
	/// </summary>
	/// <param name="pack">Pack.</param>
	public static void RemovePack( Pack pack )
	{
		packs.Remove( pack.productID );

		for( int i = 0; i < pack.productIDs.Length; ++i )
		{
			string current = pack.productIDs[ i ];
			Dictionary<string, Pack> packList;
			if( itemsInPacks.TryGetValue( current, out packList ) )
			{
				// Inner maps that become empty are removed, so itemsInPacks holds only item IDs
				// that some pack still lists.
				packList.Remove( pack.productID );
				if( packList.Count == 0 )
				{
					itemsInPacks.Remove( current );
				}
			}
		}
	}

	/// <summary>
	/// Caches a pack.
	/// </summary>
	/// <param name="pack">Pack.</param>
	private static void CachePack( Pack pack )
	{
		// The signed on-disk bytes are stored, not the parsed fields, so a cached pack is verified
		// again when LoadAllFromCache reads it back.
		File.WriteAllBytes( fileCache.GetPath( pack.productID ), pack.raw );
		fileCache.UseFile( pack.productID );
	}

	/// <summary>
	/// Un-caches a pack.
	/// </summary>
	/// <param name="pack">Pack.</param>
	private static void UnCachePack( Pack pack )
	{
		fileCache.RemoveFile( pack.productID );
	}

	/// <summary>
	/// Gets a pack from a pack product identifier.
	/// </summary>
	/// <returns>The pack from pack product I.</returns>
	/// <param name="productID">Product I.</param>
	public static Pack GetPackFromPackProductID( string productID )
	{
		Pack outPack = null;
		packs.TryGetValue( productID, out outPack );
		return outPack;
	}

	/// <summary>
	/// Gets an array of packs from a bundled item.
	/// </summary>
	/// <returns>The packs from bundled item product I.</returns>
	/// <param name="bundledItemProductID">Bundled item product I.</param>
	public static Pack[] GetPacksFromBundledItemProductID( string bundledItemProductID )
	{
		Dictionary<string, Pack> bundledPacks = null;
		itemsInPacks.TryGetValue( bundledItemProductID, out bundledPacks );
		// Returns null rather than an empty array when no pack contains the item, so callers must
		// check for null.
		if( bundledPacks == null || bundledPacks.Count == 0 )
			return null;
		Pack[] outPacks = new Pack[bundledPacks.Count];
		bundledPacks.Values.CopyTo( outPacks, 0 );
		return outPacks;
	}

	/// <summary>
	/// Parses a pack.
	/// </summary>
	/// <returns>The pack.</returns>
	/// <param name="data">Data.</param>
	private static Pack ParsePack( byte[] data )
	{
		// The first 256 bytes are the signature (2048-bit RSA gives 256 bytes). Exactly 256 bytes
		// would leave no JSON, so that is rejected too.
		if( data.Length <= 256 )
			return null;
		byte[] sha1 = new byte[256];
		byte[] jsonData = new byte[data.Length-256];
		Array.Copy( data, sha1, 256 );
		Array.Copy( data, 256, jsonData, 0, data.Length-256 );
		// The signature covers only the JSON bytes after it. Nothing is parsed until verification
		// passes.
		if( !Verify( jsonData, sha1 ) )
			return null;			// Key mismatch, or document tampered with.
		var jsonDictionary = Json.Deserialize( UTF8Encoding.UTF8.GetString( jsonData ) ) as Dictionary<string, object>;
		Pack pack = new Pack();
		pack.raw = data;
		object objectIterator = null;
		object objectIteratorDateInterval = null;
		if( jsonDictionary.TryGetValue("productID", out objectIterator ) )
			pack.productID = (objectIterator as string);
		if( jsonDictionary.TryGetValue("title", out objectIterator ) )
			pack.title = (objectIterator as string);
		if( jsonDictionary.TryGetValue("description", out objectIterator ) )
			pack.description = (objectIterator as string);
		if( jsonDictionary.TryGetValue("imageURL", out objectIterator ) )
			pack.spriteUrl = (objectIterator as string);
		if( jsonDictionary.TryGetValue("items", out objectIterator ) )
			pack.productIDs = (objectIterator as List<object>).ConvertAll(
				delegate( object obj ) { return obj as string; } ).ToArray();
		// Both dates must be present to set a sale window; with only one, the pack stays valid at
		// all times. The values are Windows file times in UTC (100 ns ticks since 1601), and each
		// must deserialize as a long.
		if( jsonDictionary.TryGetValue("availableFrom", out objectIterator ) &&
			jsonDictionary.TryGetValue("availableTo", out objectIteratorDateInterval ) )
		{
			// If we have a date range use it.
			pack.SetValidPeriod(
					DateTime.FromFileTimeUtc( (objectIterator as long?).Value ),
					DateTime.FromFileTimeUtc( (objectIteratorDateInterval as long?).Value ) );
		}
		return pack;
	}

	public static void LoadImage( Pack pack, Action<Sprite> onLoaded )
	{
		try
		{
			// Failures while starting the fetch are swallowed, in which case onLoaded may never be
			// called.
			imageCache.FetchSprite( pack.spriteUrl, onLoaded );
		}
		catch
		{
		}
	}

	/// <summary>
	/// RSAParameters takes the exponent as big-endian bytes, like the modulus.
	/// </summary>
	private static byte[] Exponent = {0x11};
	
	/// <summary>
	/// Attempt to prevent obfusication.
	/// </summary>
	private static byte[] ModulusMask = new byte[256];		// Placeholder: supply the real modulus mask.
	// The modulus, masked with ModulusMask.
	private static byte[] MaskedModulus = new byte[256];	// Placeholder: supply the real masked modulus.


	/// <summary>
	/// Unmask the modulus.
	/// </summary>
	/// <returns>The crypto modulus.</returns>
	internal static byte[] GetCryptoModulus()
	{
		byte[] unmaskedMask = new byte[256];
		for( int i = 0; i < 256; i++ )
		{
			// XOR of the two stored halves gives the modulus, so both arrays must change together
			// to change the key.
			unmaskedMask[i] = (byte)(MaskedModulus[i] ^ ModulusMask[i]);
		}
		return unmaskedMask;
	}
	/// <summary>
	/// Verify the validity of the specified signedData and signature.
	/// </summary>
	/// <param name="signedData">Signed data.</param>
	/// <param name="signature">Signature.</param>
	public static bool Verify( byte[] signedData, byte[] signature )
	{
		if( signedData == null || 
			signedData.Length == 0 || 
			signature == null || 
			signature.Length == 0 )
			return false;

		RSAParameters rparams = new RSAParameters();
		rparams.Modulus = GetCryptoModulus();
		rparams.Exponent = Exponent;
		RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
		rsa.ImportParameters( rparams );
		// Checks a PKCS#1 signature over the SHA-1 hash of signedData against the unmasked public
		// key.
		return rsa.VerifyData( signedData, new SHA1Managed(), signature );
	}
};
