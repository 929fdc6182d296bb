/*
 * Keeps the list of clickable objects: one Carton, one ShibaInu and any Customers made by the
 * TutorialManager factory. Each Update sorts them by height so lower ones draw on top, then
 * updates each one. Initialize must run first: it creates the two special objects under the
 * ClickObjectUI canvas, loads every CustomerPreset and registers each customer prefab with the
 * ObjectPooler. UpdateCustomerPresets and UpdateBossCustomerPresets filter presets by the player's
 * level and the current decoration's forbidden lists, and AddRandomIDCustomer and
 * RandomIDBossCustomer draw from those filtered lists. Customer IDs added through AddCustomer are
 * appended to save data so LoadPreviousCustomerIDsData can rebuild them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolroVio.Tutorial {

	/// 客人的系統。
	public class CustomerSystem : IGameSystem, IUpdatable
	{
		/// <summary>
		/// Every CustomerPreset, in the order GetAll returns; CustomerPrefabs follows the same
		/// order.
		/// </summary>
		public List<CustomerPreset> 	AllPresets 				{ get; private set; }
		public List<GameObject>			CustomerPrefabs			{ get; private set; }
		public List<OnClickObject> 		OnClickObjects			{ get; private set; }
		/// <summary>
		/// Presets allowed at the current level and decoration. UpdateCustomerPresets rebuilds it,
		/// and AddRandomIDCustomer draws from it.
		/// </summary>
		public List<CustomerPreset>		CurrentPresets			{ get; private set; }

		// Special Object
		public Carton 					Carton 					{ get; private set; }		
		public ShibaInu					ShibaInu				{ get; private set; }

		/// <summary>
		/// Boss IDs, counted from 1, that pass the level and decoration checks. It stays empty
		/// until UpdateBossCustomerPresets runs.
		/// </summary>
		public List<int> 				BossCurrentPresets		{ get; private set; }

		/// <summary>
		/// Must run after ClickObjectUI exists, since both special objects are parented under its
		/// CanvasRoot. Both start inactive until SetRandomCarton or ShibaInuAppear shows them.
		/// </summary>
		public void Initialize()
		{
			OnClickObjects = new List<OnClickObject>();
			CurrentPresets = new List<CustomerPreset>();
			CustomerPrefabs = new List<GameObject>();

			BossCurrentPresets = new List<int>();

			// 載入物件，指定ID。
			string cartonPath	=	string.Format("{0}{1}", "Prefab/", "Carton");


			GameObject cartonObject	=	Object.Instantiate(Resources.Load<GameObject>(cartonPath));
			cartonObject.name	=	"Carton";
			cartonObject.transform.SetParent(Core.GetUI<ClickObjectUI>().CanvasRoot);
			cartonObject.SetActive(false);

			Carton = new Carton(cartonObject, 10);
			OnClickObjects.Add(Carton);

			// ----------

			string shibaInuPath		=	string.Format("{0}{1}", "Prefab/", "ShibaInu");
			GameObject shibaInuObject		=	Object.Instantiate(Resources.Load<GameObject>(shibaInuPath));
			shibaInuObject.name	 		=	"ShibaInu";
			shibaInuObject.transform.SetParent(Core.GetUI<ClickObjectUI>().CanvasRoot);
			shibaInuObject.SetActive(false);

			ShibaInu			=	new ShibaInu(shibaInuObject, 1);
			OnClickObjects.Add(ShibaInu);

			// AllPresets must be loaded before LoadAllCustomerPrefabs, which is sized and iterated
			// by it.
			AllPresets = Preset<CustomerPreset>.GetAll();
			LoadAllCustomerPrefabs();
		}

		public void Release()
		{
			AllPresets.Clear();
			OnClickObjects.Clear();
			CustomerPrefabs.Clear();
			CurrentPresets.Clear();
		}

		public void Update()
		{		
			UpdateCustomer();
		}
		

		/// <summary>
		/// Each call re-shows the same carton instance at a new random spot within the customer
		/// move range, resetting its click count, rotation and scale.
		/// </summary>
		public void SetRandomCarton()
		{
			Carton.GameObject.SetActive(true);
			Carton.RefreshClickCount();

			// Random位置。
			float randomX = Tools.GetRandom(ConstData.CUSTOMER_MOVE_RANGE_X.x, ConstData.CUSTOMER_MOVE_RANGE_X.y);
			float randomY = Tools.GetRandom(ConstData.CUSTOMER_MOVE_RANGE_Y.x, ConstData.CUSTOMER_MOVE_RANGE_Y.y);
			Carton.RectTransform.localPosition = new Vector3(randomX, randomY);
			Carton.RectTransform.localRotation = Quaternion.identity;
			Carton.RectTransform.localScale = Vector3.one;
		}

		/// <summary>
		/// Shows the single dog at the customer spawn point, with its movement AI reset and marked
		/// valid.
		/// </summary>
		public void ShibaInuAppear()
		{
			ShibaInu.GameObject.SetActive(true);
			ShibaInu.Movement.InitAIState();
			ShibaInu.IsValid = true;
			ShibaInu.RectTransform.localPosition = ConstData.CUSTOMER_SPAWN_POSITION;
			ShibaInu.RectTransform.localRotation = Quaternion.identity;
			ShibaInu.RectTransform.localScale = Vector3.one;
		}

		private void UpdateCustomer()
		{			
			// Sorts by world y, highest first; sibling index then follows list order. For example,
			// objects at y = 100 and y = -50 get indices 0 and 1, so the lower one is drawn over
			// the higher one.
			OnClickObjects.Sort((OnClickObject a, OnClickObject b) =>
			{			
				//重疊問題: 數值大的掉到下面去。
				return b.RectTransform.position.y.CompareTo(a.RectTransform.position.y);
			});

			for (int i = 0; i < OnClickObjects.Count; i++)
			{
				OnClickObjects[i].RectTransform.SetSiblingIndex(i);
				OnClickObjects[i].Update();
			}
		}

		/// <summary>
		/// Removes only the list entry matched by GameObject instance ID. An unknown ID returns
		/// before the button refresh.
		/// </summary>
		public void RemoveCustomer(int instanceID)
		{
			OnClickObject objClick 			= OnClickObjects.Find(x => x.GameObject.GetInstanceID ().Equals (instanceID));  
			if (objClick == null)
				return;

			OnClickObjects.Remove(objClick);

			CheckTapButtonIsActive();
		}

		public void AddRandomIDCustomer()
		{
			// With no presets, for example before UpdateCustomerPresets has run, nothing is added.
			// The button refresh below still runs when AddCustomer returns null.
			if (CurrentPresets.Count == 0)
				return;

			int presetIndex 			= Tools.GetRandom (0, CurrentPresets.Count);
			int id						= CurrentPresets [presetIndex].ID;
			AddCustomer(id);

			CheckTapButtonIsActive();
		}

		/// 新增客人,使用Factory實體化它。
		public Customer AddCustomer(int id)
		{
			Customer customer = MonoInstance<TutorialManager>.GetInstance().Factory.CreateCustomer(id);

			// A null from the factory leaves both the list and the saved IDs unchanged.
			if (customer == null)
				return null;

			OnClickObjects.Add(customer);
			// Recording the ID in save data lets LoadPreviousCustomerIDsData recreate this
			// customer later.
			MonoInstance<GameManager>.GetInstance().SaveSystem.NowCustomerIDsData.IDs.Add(id);

			return customer;
		}

		public void UpdateCustomerPresets()
		{
			int currentPlayerLevel 	= MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Level;
			CurrentPresets.Clear();

			
			// Replaces CurrentPresets with a new list of presets at or below the player's level
			// and not forbidden by the current decoration.
			CurrentPresets = AllPresets.FindAll(x => x.level  <= currentPlayerLevel &&
				CheckCustomerInDecorationAvailable(x.ID));
		}

		/// 加入所有的客人Prefab
		private void LoadAllCustomerPrefabs()
		{
			GameObject[] customerPrefabs 	=  new GameObject[AllPresets.Count];

			for (int i = 0; i < AllPresets.Count; i++)
			{
				// Prefabs load from "Prefab/Customer/<ID>", so CustomerPrefabs[i] matches
				// AllPresets[i].
				string pathCustomer 		= string.Format("{0}{1}{2}", "Prefab/", "Customer/", AllPresets[i].ID.ToString());
				customerPrefabs[i] 			= Resources.Load<GameObject>(pathCustomer);
				GameObject clickCustomer	=	customerPrefabs[i];
				
				CustomerPrefabs.Add(clickCustomer);

				Singleton<ObjectPooler>.Instance.Register(clickCustomer, 0);
			}
		}

		public void LoadPreviousCustomerIDsData()
		{
			List<int> preIDsData = MonoInstance<GameManager>.GetInstance().SaveSystem.NowCustomerIDsData.IDs;
			
			for (int i = 0; i < preIDsData.Count; i++)
			{
				// Creates customers through the factory directly rather than through AddCustomer,
				// so the saved ID list is not appended to again. IDs the factory rejects are
				// skipped.
				Customer customer = MonoInstance<TutorialManager>.GetInstance().Factory.CreateCustomer(preIDsData[i]);
				if (customer == null)
					continue;

				float randomX = Tools.GetRandom(ConstData.CUSTOMER_MOVE_RANGE_X.x, ConstData.CUSTOMER_MOVE_RANGE_X.y);
				float randomY = Tools.GetRandom(ConstData.CUSTOMER_MOVE_RANGE_Y.x, ConstData.CUSTOMER_MOVE_RANGE_Y.y);
				customer.RectTransform.localPosition = new Vector3(randomX, randomY);
				
				OnClickObjects.Add(customer);
			}
		}

		private bool CheckCustomerInDecorationAvailable(int customerID)
		{
			int nowDecID				=	MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowDecorationID;
			LayoutPreset nowPreset		=	Preset<LayoutPreset>.Find(nowDecID);

			// A null or empty forbidden list allows every customer; otherwise a linear scan
			// rejects any listed ID.
			if (nowPreset.forbiddenCustomerIDs != null && nowPreset.forbiddenCustomerIDs.Length > 0)
			{
				for (int i = 0; i < nowPreset.forbiddenCustomerIDs.Length; i++)
				{
					if (customerID == nowPreset.forbiddenCustomerIDs[i])
					{
						return false;
					}
				}
			}

			return true;
		}

		public OnClickObject GetCustomer(int instanceID)
		{
			return OnClickObjects.Find(x => x.GameObject.GetInstanceID().Equals(instanceID));
		}

		public List<OnClickObject> GetCurrentCustomers()
		{
			// Matches the exact type only, so Carton, ShibaInu and any subclass of Customer are
			// left out.
			return OnClickObjects.FindAll(x => x.GetType().Equals(typeof(Customer)));
		}

		public int GetCurrentCustomerCount()
		{
			return OnClickObjects.FindAll(x => x.GetType().Equals(typeof(Customer))).Count;
		}

		// ----------Boss begin-----------
		public void UpdateBossCustomerPresets()
		{
			int currentPlayerLevel 	= MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Level;
			BossCurrentPresets.Clear();

			// Boss presets are looked up by IDs 1 through Length, so this relies on IDs running
			// consecutively from 1.
			for (int i = 1; i <= Preset<BossCustomersPreset>.Length; i++)
			{				
				int bossLevelNeeded = Preset<BossCustomersPreset>.Find(i).level;

				if (bossLevelNeeded <= currentPlayerLevel &&
					CheckBossInDecorationAvailable(i))
				{
					BossCurrentPresets.Add(i);
				}
			}
		}

		private bool CheckBossInDecorationAvailable(int bossID)
		{
			int nowDecID				=	MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowDecorationID;
			LayoutPreset nowPreset		=	Preset<LayoutPreset>.Find(nowDecID);

			if (nowPreset.forbiddenBossIDs != null && nowPreset.forbiddenBossIDs.Length > 0)
			{
				for (int i = 0; i < nowPreset.forbiddenBossIDs.Length; i++)
				{
					if (bossID == nowPreset.forbiddenBossIDs[i])
					{
						return false;
					}
				}
			}

			return true;
		}

		// 抽出Boss的ID
		public int RandomIDBossCustomer()
		{
			// Returns 0 when no boss is available: none passed the filters, or every remaining one
			// is blacklisted.
			if (BossCurrentPresets.Count == 0)
				return 0;

			List<int> bossPool	=	new List<int>();

			for (int i = 0; i < BossCurrentPresets.Count; i++)
			{
				// DefeatCountData is indexed by boss ID minus one. For example, with
				// BossCurrentPresets [1, 3] and entry 2 blacklisted, the pool is [1] and 1 is
				// returned.
				int bossRealIndex	=	BossCurrentPresets[i] - 1;

				if (!MonoInstance<GameManager>.GetInstance().SaveSystem.DefeatCountData[bossRealIndex].IsBlacklist)
				{
					bossPool.Add(BossCurrentPresets[i]);
				}
			}

			if (bossPool.Count == 0)
			{
				return 0;
			}

			int random 		= Tools.GetRandom(0, bossPool.Count);

			return bossPool[random];
		}

		// ----------Boss end-----------

		//是否能夠增加客人
		public void CheckTapButtonIsActive()
		{
			// Adjusts the button only while the character UI state is active; in any other state
			// the call does nothing.
			if (MonoInstance<TutorialManager>.GetInstance().GetCurrentUIState() != UIState.eCharacterUI)
				return;

			// Only Customer instances count toward the limit, so the carton and the dog never
			// disable the button.
			bool isActive = GetCurrentCustomerCount() < Core.GetUI<ClickObjectUI>().MaxCustomerCount_OnLine;
			Core.GetUI<BottomUI>().SetActiveAddCustomerButton(isActive);
		}
	}
}
