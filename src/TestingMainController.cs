using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Fusion;

//Template using Main -> Village System
public class TestingMainController : NetworkBehaviour
{
	public static TestingMainController Instance { get; private set; }

	[SerializeField] private NetworkObject characterPrefab;

	/// <summary>
	/// Filled in before each spawn, so the spawned object maps to its controller.
	/// </summary>
	private Dictionary<NetworkObject, WelbevexCharacterController> welbevexCharacterControllerReferences; // Note: Main game controller will need this. Make sure to "CharacterController.cs" into it.
	private void Awake()
	{
		// Only the first instance is kept; a later one destroys its own GameObject so Instance
		// stays the same.
		if(Instance != null)
		{
			Debug.Log("More that one MainGameplayController");
			Destroy(gameObject);
		}
		else
		{
			Instance = this;
			welbevexCharacterControllerReferences = new Dictionary<NetworkObject, WelbevexCharacterController>();
		}
	}

	public override void Spawned()
	{
		
	}

	private void Update()
	{
		
	}

	//POTENTIAL functions to build on:

	//For now, pass in a Grid Position off grid button and set the spawned visual object to that position
	public NetworkObject SpawnCharacter(GridPosition gp, PlayerRef pref, int characterId)   /*NOTE: Probably want a intialize character function and move the instance
	creation to PathfindingController*/
	{

		//NETWORK CHANGE: Error Checking for Proper Call & Occupied
		if (!HasStateAuthority)
		{
			// Only the state authority may spawn, so a client calling this gets null back.
			Debug.Log("Non-State Authority attempting to spawn a unit (not inherently wrong, but wrong in this context)");
			return null;

		}
		else if (PathfindingController.Instance.IsOccupiedPrimitive(gp))
		{
			Debug.Log("You can't spawn a unit on an occupied gridPosition");
			return null;
		}
		else
		{

			// Each grid cell is 2 world units wide. For example, gp (3, 4) gives (6, 1, 8).
			Vector3 pos = new Vector3((gp.x) * GridMakerConstants.cellSize, 1f, (gp.y) * GridMakerConstants.cellSize);
			// The onBeforeSpawned callback fills in the character's state before it is copied to
			// the network.
			return Runner.Spawn
				(characterPrefab, 
				pos, 
				Quaternion.identity, 
				pref,
				onBeforeSpawned: (Runner, NO) => 
					CharacterControllerInitialize_BeforeSpawn(Runner, NO, gp, pref, characterId) //NOTE: the reason this line has a lot of parameters is that we decided to not 
				);                                                                               //have chars have connections to non-static. It is definitely a cross referencing
		}

	}
	private void CharacterControllerInitialize_BeforeSpawn(NetworkRunner runner, NetworkObject obj, GridPosition gp, PlayerRef pref, int charId)
	{

		//Obj Mechanisms Set
		WelbevexCharacterController chara = obj.GetComponent<WelbevexCharacterController>();
		//NOTE: Unchanging database eventually
		CardModel characterCard = CardModel.GetCardData(charId);


		//Grid Position Function + Faction:
		chara.SetGridPosition(new GridPositionFusion(gp));
		// The player's raw encoded value is used as the team number, so each player is its own
		// faction.
		chara.Faction = pref.RawEncoded;

		//Stamina
		chara.SetMaxStamina(StaticGameProperties.CHARACTER_STAMINA);
		// Every character starts at full stamina.
		chara.SetCurrentStamina(StaticGameProperties.CHARACTER_STAMINA);

		//Set Relevant Info
		chara.CharacterId = charId;
		chara.Name = characterCard.Name;
		chara.ClassName = characterCard.ClassName;


		//Stats Loaded
		chara.MovementType = characterCard.MovementStats.MovementId;
		chara.MovementRange = characterCard.MovementStats.MovementRange;
		// Base values keep the card's numbers, so live values can change and later be put back.
		chara.BaseMovementRange = characterCard.MovementStats.MovementRange;
		chara.MovementBlockedCharacter = false;

		chara.AttackType = characterCard.AttackStats.AttackId;
		chara.AttackDamage = characterCard.AttackStats.AttackPower;
		chara.AttackRange = characterCard.AttackStats.AttackRange;
		chara.BaseAttackDamage = characterCard.AttackStats.AttackPower;
		chara.BaseAttackRange = characterCard.AttackStats.AttackRange;
		chara.AttackBlockedCharacter = false;

		chara.SpecialType = characterCard.SpecialStats.SpecialId;
		chara.SpecialBlockedCharacter = false;

		chara.HealthType = characterCard.HealthStats.HealthId;
		chara.BaseMaxHealth = characterCard.HealthStats.MaxHealth;
		chara.CurrentHealth = characterCard.HealthStats.MaxHealth;
		// Health starts full, with both current health and current maximum set from the card.
		chara.CurrentMaxHealth = characterCard.HealthStats.MaxHealth;

		chara.CurrentAuraId = characterCard.AuraStats.AuraId;

		chara.EntryId = characterCard.EntryStats.EntryId;
		chara.EncoreId = characterCard.EncoreStats.EncoreId;

		// Uses the indexer instead of Add, so respawning the same object replaces its entry
		// without throwing.
		welbevexCharacterControllerReferences[obj] = chara;


		//Set Material of Character If Needed


		// Team colour comes from the player's raw encoded value: 1 is green, 2 is purple, 3 is
		// red, and any other value is black.
		switch(pref.RawEncoded)
		{
			case 1:
				chara.characterColor = new Color( 0f, 200f/255f, 0f, 1);
				break;
			case 2:
				chara.characterColor = new Color(200f / 255f, 0f, 200f / 255f, 1);
				break;
			case 3:
				chara.characterColor = new Color(200f / 255f, 0f, 0f, 1);
				break;
			default:
				chara.characterColor = new Color(0f, 0f, 0f, 1);
				break;
		}

		//Tell Pathfinding Controller that this character is now initialized in the grid
		PathfindingController.Instance.CharacterInitialSpawnOnGrid(gp, obj.Id);


		
	}
	/// <summary>
	/// Lets non-MonoBehaviour code start a coroutine on this object.
	/// </summary>
	public void RunCoroutine(IEnumerator coroutine)
	{
		StartCoroutine(coroutine);
	}
}
