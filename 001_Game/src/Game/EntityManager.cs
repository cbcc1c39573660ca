/*
 * Keeps two registries of game characters keyed by id: a sorted one filled from object pools or
 * the PlayerMover singleton, and a local one of newly constructed characters flagged for UI
 * scenes. Each creation method looks the id up first and returns any existing entry, so creating
 * twice is harmless; types without a case produce null and nothing is stored. Update, FixedUpdate,
 * outline and particle calls fan out to every character in both registries, and FixedUpdate also
 * hides characters beyond a fixed distance while the main city is interactive. Release paths hand
 * pooled types back to their pools and release the rest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game;
using log4net;

namespace Game
{
    //角色管理器
    public class EntityManager
    {
        /// <summary>
        /// Created eagerly; the private constructor leaves Instance as the only way to reach the
        /// manager.
        /// </summary>
        private static readonly EntityManager instance = new EntityManager();
        
        public static EntityManager Instance {
            get {
                return instance;
            }
        }

        /// <summary>
        /// Id of the entity treated as local; SetLocalEntityId is the path that also tears down the
        /// tracked effect when this becomes 0.
        /// </summary>
        private uint localEntityId;
        public  uint LocalEntityId {
            get {
                return localEntityId;
            }
            set {
                localEntityId = value;
            }
        }

        /// <summary>
        /// Returns the live sorted dictionary, not a copy, so callers that add or remove entries
        /// change the manager's state directly.
        /// </summary>
        public System.Collections.Generic.SortedDictionary<uint, CharacterBase> EntitiesById {
            get {
                return entities;
            }
        }

        public int Count {
            get {
                return entities.Count;
            }
        }

        /// <summary>
        /// Builds a new list on each read, keeping only non-null entries whose IsPlayer is true and
        /// that are WanderingCharacter instances; the local registry is not searched.
        /// </summary>
        public System.Collections.Generic.List<WanderingCharacter> ActivePlayers {
            get {
                System.Collections.Generic.List<WanderingCharacter> players = new System.Collections.Generic.List<WanderingCharacter>();
                foreach (var e in entities) {
                    if (e.Value != null && e.Value.IsPlayer()) {
                        var player = e.Value as WanderingCharacter;
                        if (player != null) {
                            players.Add(player);
                        }
                    }
                }

                return players;
            }
        }

        /// <summary>
        /// Resolved through the sorted registry on every access, so it becomes null once that id is
        /// removed, unless something else is registered under the same id.
        /// </summary>
        public CharacterBase LocalEntity {
            get {
                 return FindEntity(LocalEntityId);
            }
        }

        public float SpeedScale = 1f;

        private List<uint> ignoredIds = new List<uint>();

        private List<uint> typeCheckIds = new List<uint>();

        /// <summary>
        /// Holds EffectManager.NoneId when no effect is tracked; SetLocalEntityId destroys the
        /// effect and puts NoneId back.
        /// </summary>
        private int effectId = EffectManager.NoneId;
        /// <summary>
        /// Local characters are built with new, never taken from a pool, and are disposed of with
        /// Release.
        /// </summary>
        private Dictionary<uint, CharacterBase> localEntities = new Dictionary<uint, CharacterBase>();
        /// <summary>
        /// Sorted by id, so Update, FixedUpdate and the release loops visit these characters in
        /// ascending id order.
        /// </summary>
        private SortedDictionary<uint, CharacterBase> entities = new SortedDictionary<uint, CharacterBase>();
        private QueuedObjectPool<Fighter> monsterPool = new QueuedObjectPool<Fighter>(20);        // For monster
        private QueuedObjectPool<WanderingCharacter> playerPool = new QueuedObjectPool<WanderingCharacter>(20);        // For player
        private QueuedObjectPool<Fighter> heroPool = new QueuedObjectPool<Fighter>(20);        // Hero
        private QueuedObjectPool<ClashFighter> m_ClashPool = new QueuedObjectPool<ClashFighter>(20);

        /// <summary>
        /// AllocateId hands out the current value and then increments, so the first call returns
        /// 134217727 and the next returns 134217728.
        /// </summary>
        public uint idCounter = 134217727;
        /// <summary>
        /// FixedUpdate compares each character's distanceToPlayer against this: a distance of 20
        /// hides a character, while 19 or less shows it.
        /// </summary>
        private float visibleDistance = 19.0f;
        /// <summary>
        /// Next candidate for AllocateFreeLocalId; it only grows, including past the values it
        /// skips because they are taken.
        /// </summary>
        public uint uniqueIdCounter = 0;

        private static readonly ILog Log = LogManager.GetLogger(typeof(EntityManager));
		
		/// <summary>
		/// Draws one 400x20 text field per local entity, starting at y=20 and stepping down 20
		/// pixels, showing its object name and layer name; Unity GUI calls like this take effect
		/// only inside OnGUI.
		/// </summary>
		public void ShowStatus()
		{
			int begin = 20;
			foreach(var e in localEntities)
			{
            GUI.TextField(new Rect(5, begin, 400, 20), "ID:" + e.Value.Object.name + " Layer:" + LayerMask.LayerToName(e.Value.Object.transform.gameObject.layer));
				begin += 20;
			}
		}

        private EntityManager()
        {
            
        }

        /// <summary>
        /// Registers a pooled character for id in the sorted registry and records its script type
        /// and function names. An existing entry under id is returned untouched. There is no eClash
        /// case here, so eClash, eBuild and unlisted types return null without storing anything.
        /// </summary>
        public CharacterBase AddCharacterScript(UInt32 id, FighterType type, string scriptTypeName, string functionName, UnityEngine.Transform parent)
        {
            CharacterBase character = FindEntity(id);
            if (character != null)
            {
                return character;
            }

            switch (type)
            {
            // The player's own role is the PlayerMover singleton, not a pooled object; its title
            // strings and display order are cleared on each fresh registration.
            case FighterType.ePlayerRole:
                character = PlayerMover.Instance;
                character.Type = type;
                PlayerMover.Instance.SetTitleName = string.Empty;
                PlayerMover.Instance.SetTitleBack = string.Empty;
                PlayerMover.Instance.DisplayOrder = 0u;
                break;
            case FighterType.ePlayer:
                character = playerPool.Get();
                character.Type = type;
                break;
            case FighterType.eNpc:
                character = playerPool.Get();
                character.Type = type;
                break;
            case FighterType.eHero:
                character = heroPool.Get();
                character.Type = type;
                break;
            case FighterType.eMonster:
                character = monsterPool.Get();
                character.Type = type;
                break;
            case FighterType.eBuild:
                break;
            }

            if (character != null)
            {
                // Init runs before the entry is stored and its Id assigned; the character is then
                // left deactivated until something activates it.
                character.Init();

                entities[id] = character;
                character.Id = id;
                character.Deactivate();

                // Characters that PlayerMover reports as hostile get a green background.
                if (PlayerMover.Instance.IsHostileTo(character))
                {
                    character.BackgroundColor = UnityEngine.Color.green;
                }

                character.ScriptTypeName = scriptTypeName;
                character.ScriptFunctionName = functionName;
            }

            return character;
        }

        /// <summary>
        /// Same flow as AddCharacterScript, but it also serves eClash from its own pool and
        /// installs an arrival callback in place of script names.
        /// </summary>
        public CharacterBase CreatePooledEntity(UInt32 id, FighterType type, CharacterBase.ArrivalCallback callback, UnityEngine.Transform parent)
        {
            CharacterBase character = FindEntity(id);
            if (character != null)
            {
                return character;
            }

            switch (type)
            {
            case FighterType.ePlayerRole:
                character = PlayerMover.Instance;
                character.Type = type;
                PlayerMover.Instance.SetTitleName = string.Empty;
                PlayerMover.Instance.SetTitleBack = string.Empty;
                PlayerMover.Instance.DisplayOrder = 0u;
                break;
            case FighterType.ePlayer:
                character = playerPool.Get();
                character.Type = type;
                break;
            case FighterType.eNpc:
                character = playerPool.Get();
                character.Type = type;
                break;
            case FighterType.eHero:
                character = heroPool.Get();
                character.Type = type;
                break;
            case FighterType.eMonster:
                character = monsterPool.Get();
                character.Type = type;
                break;
            case FighterType.eClash:
                character = m_ClashPool.Get();
                character.Type = type;
                break;
            case FighterType.eBuild:
                break;
            }

            if (character != null)
            {
                character.Init();
                entities[id] = character;
                character.Id = id;
                character.Deactivate();

                if (PlayerMover.Instance.IsHostileTo(character))
                {
                    character.BackgroundColor = UnityEngine.Color.green;
                }

                // The two-argument overload passes a null callback through to here.
                character.SetArrivalCallback(callback);
            }

            return character;
        }


        /// <summary>
        /// Returns false as soon as any character in either registry reports IsLoading; returns
        /// true when both registries are empty or all characters are loaded.
        /// </summary>
        public bool IsAllLoaded(FighterType type)
        {
            foreach (var e in entities)
            {
                if (e.Value.IsLoading)
                {
                    return false;
                }
            }
            foreach (var e in localEntities)
            {
                if (e.Value.IsLoading)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Convenience overload with no arrival callback and no parent transform.
        /// </summary>
        public CharacterBase CreatePooledEntity(UInt32 id, FighterType type)
        {
            return CreatePooledEntity(id, type, null, null);
        }



        /// <summary>
        /// Convenience overload with no arrival callback and no parent, so the character is not
        /// marked as a UI player.
        /// </summary>
        public CharacterBase CreateLocalEntity(UInt32 id, FighterType type)
        {
            return CreateLocalEntity(id, type, null, null);
        }

        /// <summary>
        /// Takes uniqueIdCounter, increments it, and recurses until the taken value is not a local
        /// id. Example: with the counter at 5 and locals 5 and 6 registered, it tries 5, then 6,
        /// returns 7 and leaves the counter at 8. The sorted registry is not consulted, and each
        /// taken id adds one level of recursion.
        /// </summary>
        public uint AllocateFreeLocalId()
        {
            uint id;
            if (FindLocalEntity(id = uniqueIdCounter++) == null)
            {
                return id;
            }

            return this.AllocateFreeLocalId();
        }

        public uint AllocateId()
        {
            return idCounter++;
        }

        /// <summary>
        /// Builds a new character for the local registry. ePlayerRole has no case here and returns
        /// null, while eBuild gets a BuildingEntity. A non-null parent marks the character as a UI
        /// player. The position starts at the origin, script names are cleared, and the character
        /// is deactivated with the callback installed.
        /// </summary>
        public CharacterBase CreateLocalEntity(UInt32 id, FighterType type, CharacterBase.ArrivalCallback callback, UnityEngine.Transform parent)
        {
            CharacterBase character;
            if ((character = this.FindLocalEntity(id)) != null)
            {
                return character;
            }

            switch (type)
            {
            case FighterType.ePlayer:
                character = new WanderingCharacter();
                character.Type = type;
                break;
            case FighterType.eHero:
                character = new Fighter();
                character.Type = type;
                break;
            case FighterType.eNpc:
                character = new WanderingCharacter();
                character.Type = type;
                break;
            case FighterType.eMonster:
                character = new Fighter();
                character.Type = type;
                break;
            case FighterType.eBuild:
                character = new BuildingEntity();
                character.Type = type;
                break;
            }

            if (character != null)
            {
                // Add throws on a duplicate key; the FindLocalEntity check above has already
                // returned for an id that is present.
                this.localEntities.Add(id, character);
                character.Id = id;
                character.ParentTransform = parent;
                character.UIPlayer = (parent != null);
                character.Pos = UnityEngine.Vector3.zero;
                character.IsUIScene = true;
                character.ScriptTypeName = string.Empty;
                character.ScriptFunctionName = string.Empty;
                character.Deactivate();
                character.SetArrivalCallback(callback);
            }

            return character;
        }

        /// <summary>
        /// Scripted counterpart of CreateLocalEntity: it uses the same type switch but stores the
        /// given script names, forces SimpleAnimationModel off and sets no arrival callback.
        /// </summary>
        public CharacterBase CreateLocalScriptedEntity(UInt32 id, FighterType type, string scriptTypeName, string functionName, UnityEngine.Transform parent)
        {
            CharacterBase character = FindLocalEntity(id);
            if (character != null)
            {
                return character;
            }

            switch (type)
            {
            case FighterType.ePlayer:
                character = new WanderingCharacter();
                character.Type = type;
                break;
            case FighterType.eHero:
                character = new Fighter();
                character.Type = type;
                break;
            case FighterType.eNpc:
                character = new WanderingCharacter();
                character.Type = type;
                break;
            case FighterType.eMonster:
                character = new Fighter();
                character.Type = type;
                break;
            case FighterType.eBuild:
                character = new BuildingEntity();
                character.Type = type;
                break;
            }

            if (character != null)
            {
                localEntities.Add(id, character);
                character.Id = id;
                character.ParentTransform = parent;
                character.UIPlayer = (parent != null);
                character.Pos = UnityEngine.Vector3.zero;
                character.SimpleAnimationModel = false;
                character.IsUIScene = true;

                character.ScriptTypeName = scriptTypeName;
                character.ScriptFunctionName = functionName;
                character.Deactivate();
            }
            
            return character;
        }

        /// <summary>
        /// Orders characters by horizontal distance to PlayerMover, ignoring height. The same
        /// reference gives 0, and null sorts before any character. Example: with the player at
        /// x=0,z=0, lhs at x=3,z=4 is 5 away and rhs at x=6,z=8 is 10 away, so the result is
        /// negative.
        /// </summary>
        private int CompareByDistance(CharacterBase lhs, CharacterBase rhs)
        {
            if (lhs == rhs)
            {
                return 0;
            }

            if (lhs == null)
            {
                return -1;
            }

            if (rhs == null)
            {
                return 1;
            }
			
			float lhsDistance = UnityEngine.Vector2.Distance(new UnityEngine.
				Vector2(lhs.Pos.x, lhs.Pos.z), 
				new UnityEngine.Vector2(PlayerMover.Instance.Pos.x, PlayerMover.Instance.Pos.z));

			float rhsDistance = UnityEngine.Vector2.Distance(new UnityEngine.
				Vector2(rhs.Pos.x, rhs.Pos.z), 
				new UnityEngine.Vector2(PlayerMover.Instance.Pos.x, PlayerMover.Instance.Pos.z));

            return lhsDistance.CompareTo(rhsDistance);
        }

        /// <summary>
        /// Routes through CreatePooledEntity with ePlayerRole, so an unregistered id gets the
        /// PlayerMover singleton registered under it; an existing entry that is not a
        /// WanderingCharacter comes back as null from the as cast.
        /// </summary>
        public WanderingCharacter GetPlayer(UInt32 id)
        {
            return Instance.CreatePooledEntity(id, FighterType.ePlayerRole) as WanderingCharacter;
        }

        public CharacterBase FindEntity(uint id)
        {
            CharacterBase character = null;
            if (this.entities.TryGetValue(id, out character))
            {
                return character;
            }

            return null;
        }

        /// <summary>
        /// Searches the sorted registry first and then the local one, one by one; the first
        /// character whose Object equals gameObject is returned.
        /// </summary>
        public CharacterBase FindEntityByObject(GameObject gameObject)
        {
            foreach (var e in entities)
            {
                if (gameObject == e.Value.Object)
                {
                    return e.Value;
                }
            }

            foreach (var e in localEntities)
            {
                if (gameObject == e.Value.Object)
                {
                    return e.Value;
                }
            }

            return null;
        }

        public CharacterBase FindLocalEntity(uint id)
        {
            CharacterBase character = null;
            if (localEntities.TryGetValue(id, out character))
            {
                return character;
            }

            return null;
        }

        public CharacterBase FindLocalEntityByObject(GameObject gameObject)
        {
            foreach (var e in localEntities)
            {
                if (gameObject == e.Value.Object)
                {
                    return e.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Visibility is toggled only while the main city is interactive; otherwise active states
        /// are left as they are. Every character in both registries gets its FixedUpdate either
        /// way.
        /// </summary>
        public void FixedUpdate()
        {
            bool interactive = SceneManager.Instance.IsMainCityInteractive();
            foreach (var e in entities)
            {
                CharacterBase character = e.Value;
                if (interactive)
                {
                    // The test is strictly greater than, so a character exactly 19 units away
                    // stays active.
                    if (character.distanceToPlayer > visibleDistance)
                    {
                        character.SetActive(false);
                    }
                    else
                    {
						character.SetActive(true);
                    }
                }

				character.FixedUpdate();
            }

            foreach (var e in localEntities)
            {
                CharacterBase character = e.Value;

                if (interactive)
                {
                    if (character.distanceToPlayer > visibleDistance)
                    {
                        character.SetActive(false);
                    }
                    else
                    {
                        character.SetActive(true);
                    }
                }

				character.FixedUpdate();
            }
        }

        /// <summary>
        /// Asks every character in both registries to refresh its outline, sorted registry first.
        /// </summary>
        public void ProcessOutline()
        {
            foreach (var e in entities)
            {
                e.Value.ProcessOutLine();
            }

            foreach (var e in localEntities)
            {
                e.Value.ProcessOutLine();
            }            
        }

        /// <summary>
        /// Filters only the sorted registry, while GetLocalEntitiesByType covers the local one.
        /// Both return new lists and skip null entries.
        /// </summary>
        public List<CharacterBase> GetEntitiesByType(FighterType type)
        {
            List<CharacterBase> result = new List<CharacterBase>();
            foreach (var e in entities)
            {
                if (e.Value != null && e.Value.Type == type)
                {
                    result.Add(e.Value);
                }
            }

            return result;
        }

        public List<CharacterBase> GetLocalEntitiesByType(FighterType type)
        {
            List<CharacterBase> result = new List<CharacterBase>();
            foreach (var e in localEntities)
            {
                if (e.Value != null && e.Value.Type == type)
                {
                    result.Add(e.Value);
                }
            }

            return result;
        }
        
        public void Init()
        {
        }

        /// <summary>
        /// A linear scan, so the cost grows with the number of ignored ids.
        /// </summary>
        public bool ContainsIgnoredId(uint id)
        {
            foreach (uint e in ignoredIds)
            {
                if (e == id)
                {
                    return true;
                }
            }

            return false;
        }

        public void LateUpdate()
        {
        }

        /// <summary>
        /// Hero and monster characters are offered back to their pools; when Return reports true
        /// the character is Reset for reuse. ePlayerRole, ePlayer and eBuild always take the
        /// Release path. Types without a case leave the flag true and are only Reset.
        /// </summary>
        void ReleaseCharacter(CharacterBase c)
        {
            bool returned = true;
            switch (c.Type)
            {
                case FighterType.ePlayerRole:
                    returned = false;
                    break;
                case FighterType.ePlayer:
                    returned = false;
                    break;
                case FighterType.eHero:
                    returned = heroPool.Return((Fighter)c);
                    break;
                case FighterType.eMonster:
                    returned = monsterPool.Return((Fighter)c);
                    break;
                case FighterType.eBuild:
                    returned = false;
                    break;
            }

            if (returned)
            {
                c.Reset();
            }
            else
                c.Release();
        }

        /// <summary>
        /// Passes the flag to SetParticlesVisible on every character in both registries: true makes
        /// particles visible and false hides them.
        /// </summary>
        public void CloseAllParticle(bool visible)
        {
            foreach (var e in entities)
            {
                e.Value.SetParticlesVisible(visible);
            }

            foreach (var e in localEntities)
            {
                e.Value.SetParticlesVisible(visible);
            }
            
        }

        /// <summary>
        /// Empties both registries. The sorted one goes through ReleaseCharacter so pooled types
        /// return to their pools, while the local one calls Release directly.
        /// </summary>
        public void Release()
        {
            ReleaseAllEntities();
            ReleaseLocalEntities();
        }

        public void ReleaseAllEntities()
        {
            foreach (var e in entities)
            {
                ReleaseCharacter(e.Value);
            }

            entities.Clear();
        }

        /// <summary>
        /// Releases every non-null character except those whose IsPlayerRole is true, then clears
        /// the registry and adds PlayerMover back under its own Id unless that Id is 0. The player
        /// role therefore survives this clear, keyed by its current Id.
        /// </summary>
        public void ReleaseNonPersistentEntities()
        {
            // 清掉角色列表, 排除主角
            CharacterBase character;
            foreach (var e in entities)
            {
                character = e.Value;
                if (character != null && !character.IsPlayerRole())
                {
                    ReleaseCharacter(character);
                }
            }

            // Clearing after the loop avoids changing the dictionary while it is being enumerated.
            entities.Clear();
            
            // 将主角 丢回去
            if (PlayerMover.Instance.Id != 0)
            {
                entities.Add(PlayerMover.Instance.Id, PlayerMover.Instance);
            }

        }

        public void ReleaseLocalEntities()
        {
            foreach (var e in localEntities)
            {
                e.Value.Release();
            }

            localEntities.Clear();
        }

        /// <summary>
        /// Removing an unknown id is harmless, since nothing is released and Remove finds nothing.
        /// If the id was the local entity id, it is reset through SetLocalEntityId so the tracked
        /// effect is destroyed too.
        /// </summary>
        public void RemoveEntity(uint id)
        {
            CharacterBase character = FindEntity(id);
            
            if (character != null)
            {
                ReleaseCharacter(character);
            }

            entities.Remove(id);
            if (LocalEntityId == id)
            {
                this.SetLocalEntityId(0);              
            }
        }

        /// <summary>
        /// Keys are collected first and removed in a second loop because a Dictionary cannot be
        /// modified while it is being enumerated.
        /// </summary>
        public void RemoveLocalByType(FighterType type)
        {
            List<UInt32> ids = new List<UInt32>();

            foreach(var e in localEntities)
            {
                if (e.Value.Type == type)
                {
                    ids.Add(e.Key);
                    e.Value.Release();
                }
            }

            for (int i = 0; i < ids.Count; i++)
            {
                localEntities.Remove(ids[i]);
            }
        }

        /// <summary>
        /// The character is released before its entry is dropped; an id that is not registered does
        /// nothing.
        /// </summary>
        public void RemoveLocalEntity(uint id)
        {
            CharacterBase character = FindLocalEntity(id);
            if (character != null)
            {
                character.Release();
            }
            localEntities.Remove(id);            
        }

        public void Reset()
        {
        }

        /// <summary>
        /// Setting 0 also destroys the tracked effect if there is one; any other id only updates
        /// the field.
        /// </summary>
        public void SetLocalEntityId(uint id)
        {          
            LocalEntityId = id;

            if (id == 0)
            {
                LocalEntityId = 0;
                if (effectId != EffectManager.NoneId)
                {
					EffectManager.Instance.DestroyEffect(effectId);
                    effectId = EffectManager.NoneId;
                }
            }
        }

        /// <summary>
        /// Per-frame tick over both registries, with the sorted registry first.
        /// </summary>
        public void Update()
        {
            foreach (var e in entities)
            {
                e.Value.Update();
            }

            foreach (var e in localEntities)
            {
                e.Value.Update();
            }
        }

        // 显隐所有角色。
        public void SetAllObjectsActive(bool active)
        {

            // Sets the GameObject's active state directly and skips null characters, rather than
            // going through the character's own SetActive that FixedUpdate uses.
            foreach (var e in entities)
            {
                if(e.Value != null) e.Value.Object.SetActive(active);
            }

            foreach (var e in localEntities)
            {
                if (e.Value != null) e.Value.Object.SetActive(active);
            }
        }
    }
}
