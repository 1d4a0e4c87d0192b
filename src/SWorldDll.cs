/*
 * Connects the world simulation to the native DigOrDie plugin and runs the slower cell rules in
 * managed code. OnInit registers a log callback and starts the plugin, and ResetDll resets the
 * native side and builds a shuffled visiting order over the grid's inner cells. Lighting, water,
 * forces and electricity hand the shared SWorld.Grid and SItems.ItemsPluginData arrays to native
 * calls. Water results come back through changeCellsPos and are applied here. ProcessSimu visits a
 * time-based slice of the shuffled cells for grass, plants and crystals, then columns of the
 * organic area for regrowth, defence leads or the collapse after the heart is broken.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System;

public class SWorldDll : SSingleton<SWorldDll> {
	public const int m_nbThreads = 4;
	public const int m_plantUpdatePeriod = 20;
	public const int m_grassDamageBeforeDie = 10;
	public const int m_grassDamageAtCreation = 8;
	public const float m_grassSpontaneousGrowChance = 0.005f;
	public const float m_plantSpontaneousGrowChance = 0.002f;
	public const float m_plantDeadHp = 4f;


	/// <summary>
	/// Filled by DllProcessWaterMT; each used slot holds type * 10000000 + cell index, and -1 marks
	/// an unused slot.
	/// </summary>
	public int[] changeCellsPos = new int[21];

	/// <summary>
	/// Inner grid cells in shuffled order; ProcessSimu walks it as a ring so every cell is visited
	/// once per pass.
	/// </summary>
	private int2[] m_gridOrder;
	private bool m_dllInitialized;
	/// <summary>
	/// Kept in a static field so the delegate stays referenced while native code holds its function
	/// pointer; otherwise the garbage collector could reclaim it.
	/// </summary>
	private static MyDelegate m_debugCallback;


	[DllImport ("DigOrDie")] static extern void DllInit(int nbThreads);
	[DllImport ("DigOrDie")] static extern void DllResetSimu(int2 gs);
	[DllImport ("DigOrDie")] static extern void DllClose();
	[DllImport ("DigOrDie")] public static extern void DllSetDebugFunction(IntPtr fp);
	
	/// <summary>
	/// Passing ref to element [0,0] gives native code the address where the array's storage starts,
	/// so these calls act on the shared arrays themselves.
	/// </summary>
	[DllImport ("DigOrDie")] static extern Int32 DllProcessLightingSquare(ref CCell grid, ref CItem_PluginData itemsData, Vector2 posMin, Vector2 posMax, float sunlight);
	[DllImport ("DigOrDie")] static extern Int32 DllProcessWaterMT(ref CCell grid, ref CItem_PluginData itemsData, double simuTime, double simuDeltaTime, int isRaining, int yRain, float cloudCenter, int cloudRadius, float lavaPressure, ref int changeCellPos);
	[DllImport ("DigOrDie")] static extern Int32 DllProcessForces(ref CCell grid, ref CItem_PluginData itemsData, ref Int32 cellsWithForces, int nbCells);
	[DllImport ("DigOrDie")] static extern Int32 DllProcessElectricity(ref CCell grid, ref CItem_PluginData itemsData, double simuTime, double simuDeltaTime);


	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate void MyDelegate(string str);
	static void CallBackFunction(string str) {
		Debug.Log(str + "\n");
	}


	/// <summary>
	/// Must run before ProcessSimu, since GetIterators and ProcessSimu read m_gridOrder. The size
	/// comes from G.m_gs rather than the gs argument.
	/// </summary>
	internal void ResetDll(int2 gs) {
		DllResetSimu(gs);

		//	setup order for simu
		m_gridOrder = new int2[(G.m_gs.x-8)*(G.m_gs.y-8)];		//	four cells at borders
		for (int i=0; i<G.m_gs.x-8; i++) {
			for (int j=0; j<G.m_gs.y-8; j++) {
				m_gridOrder[i+j*(G.m_gs.x-8)] = new int2(i + 4, j + 4);
			}
		}
		//	randomize order
		for (int i=0; i<m_gridOrder.Length; i++) {
			int i1 = UnityEngine.Random.Range(0, m_gridOrder.Length);
			int2 tmp = m_gridOrder[i]; m_gridOrder[i] = m_gridOrder[i1]; m_gridOrder[i1] = tmp;
		}
	}

	/// <summary>
	/// Registers the log callback first, then starts the plugin with m_nbThreads, then sets the
	/// flag that CloseSimu checks.
	/// </summary>
	protected override void OnInit() {
		MyDelegate callback_delegate = new MyDelegate(CallBackFunction);
		m_debugCallback = callback_delegate;
		IntPtr intptr_delegate = Marshal.GetFunctionPointerForDelegate(callback_delegate);
		DllSetDebugFunction(intptr_delegate);

		DllInit(m_nbThreads);

		m_dllInitialized = true;
	}

	internal void CloseSimu() {
		if (m_dllInitialized == true) {
			DllClose();
		}
	}

	internal void ProcessLightingSquare(Vector2 posMin, Vector2 posMax) {
		// Rain dims the light by up to 30%: with m_sunLight 1 and RainRate 0.5, sunlight is 1 * (1
		// - 0.15) = 0.85.
		float sunlight = G.m_sunLight * (1f - 0.3f * SGame.RainRate);

		Int32 ret = DllProcessLightingSquare(ref SWorld.Grid[0,0], ref SItems.ItemsPluginData[0], posMin, posMax, sunlight);

		// Negative return values are treated as error codes and only logged.
		if (ret < 0) {
			Debug.LogError("ERROR in DllProcessLightingSquare : " + ret);
		}
	}

	internal void ProcessWater(double simuTime, double simuDeltaTime, int isRaining = 1, int cloudRadius = 100, float cloudCenter = -1) {
		//	initialize changedCells
		for (int i=0; i<changeCellsPos.Length; i++) {
			changeCellsPos[i] = -1;
		}

		DllProcessWaterMT(ref SWorld.Grid[0,0], ref SItems.ItemsPluginData[0], simuTime, simuDeltaTime, isRaining, SGame.Mode.GetRainY(), cloudCenter, cloudRadius, SGame.LavaPressure, ref changeCellsPos[0]);

		//	manage changed cells for water
		for (int i=0; i<changeCellsPos.Length; i++) {
			if (changeCellsPos[i] != -1) {
				// Decoding example, with G.m_gs.y = 1000: 10203045 gives type 1 and cell index
				// 203045, so p = (203, 45).
				int pos = changeCellsPos[i] % 10000000;
				int type = changeCellsPos[i] / 10000000;
				
				int2 p = new int2(pos / G.m_gs.y, pos % G.m_gs.y);
				
				// Changes outside SWorld.GridRectM2 are ignored, so the neighbour reads below stay
				// in the grid.
				if (SWorld.GridRectM2.Contains(new Vector2(p.x, p.y)) == false) {
					continue;
				}
				
				//	case lava creation
				if (type == 0) {
					// Lava is set only if the cell has a background surface or all three cells
					// below have one.
					if (SWorld.Grid[p.x, p.y].GetBgSurface() != null 
					|| (SWorld.Grid[p.x - 1, p.y - 1].GetBgSurface() != null && SWorld.Grid[p.x, p.y - 1].GetBgSurface() != null && SWorld.Grid[p.x + 1, p.y - 1].GetBgSurface() != null)) {
						SWorld.Grid[p.x, p.y].SetBgSurface(GSurfaces.bgLava);
						// When type is 0 the encoded value equals the cell index, so the same
						// entry is removed from CellsWithForce.
						SWorld.CellsWithForce.RemoveFirst(changeCellsPos[i]);
						SSingleton<SWorld>.Inst.SetContent(p, GItems.lava);
						SWorld.Grid[p.x, p.y].m_water = 0f;
					}
				}
				
				//	case bubble creation
				if (type == 1) {
					// A bubble clears the cell, then fills it with water and sets the lava flag.
					SSingleton<SWorld>.Inst.DestroyCell(p, 0, false);
					SWorld.Grid[p.x, p.y].m_water = 1f;
					SWorld.Grid[p.x, p.y].SetFlag(CCell.Flag_IsLava, true);
				}
				
				//	case water enter into blocked cell
				if (type == 2) {
					// The damage depends on the kind of content that water enters: plants and
					// minerals take 1, walls and anything else take 20.
					CItemCell item = SWorld.Grid[p.x, p.y].GetContent();
					if (item is CItem_Plant) {
						SSingleton<SWorld>.Inst.DoDamageToCell(p, 1, 2);
						// A plant at or below m_plantDeadHp stops burning and is shown as dead.
						if (SWorld.Grid[p.x, p.y].m_contentHP <= m_plantDeadHp) {
							SWorld.Grid[p.x, p.y].SetFlag(CCell.Flag_IsBurning, false);
							SWorld.Grid[p.x, p.y].SetDeadPlant(true);
						}
					} else if (item is CItem_Wall) {
						SSingleton<SWorld>.Inst.DoDamageToCell(p, 20, 2, true);
					} else if (item is CItem_Mineral) {
						SSingleton<SWorld>.Inst.DoDamageToCell(p, 1, 2);
						// A mineral below half its maximum HP loses its grass and stops burning.
						if (SWorld.Grid[p.x, p.y].m_contentHP < item.m_hpMax/2f) {
							SWorld.Grid[p.x, p.y].SetGrass(false);
							SWorld.Grid[p.x, p.y].SetFlag(CCell.Flag_IsBurning, false);
						}
					} else {
						SSingleton<SWorld>.Inst.DoDamageToCell(p, 20, 2);
					}
				}
			}
		}
	}

	internal void ProcessForces() {
		DllProcessForces(ref SWorld.Grid[0,0], ref SItems.ItemsPluginData[0], ref SWorld.CellsWithForce.GetArray()[0], SWorld.CellsWithForce.Count);
	}

	/// <summary>
	/// A pass over the whole shuffled grid takes m_plantUpdatePeriod units of simuTime. Each call
	/// does the slice that matches its time step, so the cost per call grows with simuDeltaTime.
	/// </summary>
	internal void ProcessSimu(double simuTime, double simuDeltaTime, bool initialSimu = false) {
		//	manage iterator on cells order
		int nextRandIt0, nbIter;
		int nbCells = m_gridOrder.Length;
		CCell[,] grid = SWorld.Grid;
		// Example with 6624 cells, t = 10.5 and dt = 0.5: t0 = 66240 and t1 = 69552, so it0 = 3312
		// and nbIter = 3477 - 3312 = 165 cells.
		GetIterators(simuTime, simuDeltaTime, m_plantUpdatePeriod, out nextRandIt0, out nbIter);

		for (int i=0; i<nbIter; i++) {
			int2 p = m_gridOrder[(nextRandIt0 + i) % nbCells];
			int x = p.x;
			int y = p.y;

			//	manage regen on mineral
			CItem_Mineral mineral = grid[x, y].GetContent() as CItem_Mineral;
			if (mineral != null) {
				//	manage grass
				CItem_MineralDirt mineralDirt = mineral as CItem_MineralDirt;
				if (mineralDirt != null && mineralDirt.m_grassConditions != null) {
					ProcessMineralForGrass(x, y, mineralDirt, initialSimu);
				}

				//	manage plants creation
				if (mineral.m_plantsSupported != null && grid[x, y+1].GetContent() == null && UnityEngine.Random.value < 0.15f) {
					ProcessMineralForCreatingPlants(x, y, mineral, initialSimu);
				}

				//	manage fluids changes to crystal
				if (mineral.m_isCrystalGrowingOnWater == true) {
					ProcessCrystalGrowingOnWater(x, y, mineral);
				}
			}

			//	manage plant
			CItem_Plant plant = grid[x, y].GetContent() as CItem_Plant;
			if (plant != null) {
				ProcessPlant(x, y, plant, initialSimu);
			}
		}

		//	process organic rock
		RectInt organicRect = SGame.Mode.GetOrganicRect();
		// A period of 0.25 visits each organic column four times per unit of time. With width 40,
		// t = 10.5 and dt = 0.5, it0 = 1600 % 40 = 0 and nbIter = 80, so each column is visited
		// twice.
		GetIterators(organicRect.width, simuTime, simuDeltaTime, 0.25f, out nextRandIt0, out nbIter);

		for (int i=0; i<nbIter; i++) {
			//	iterate on all line of rock or only on rock around hearth
			int x = organicRect.x + (nextRandIt0 + i) % organicRect.width;
			// On even frames the batch is walked in reverse, so neither side of the rect is always
			// handled first.
			if (Time.frameCount%2 == 0) {
				x = organicRect.x + (nextRandIt0 + nbIter-1 - i) % organicRect.width;
			}
			for (int y=organicRect.yMax; y>=organicRect.y; y--) {
				if (grid[x, y].GetBgSurface() == GSurfaces.bgOrganic) {
					if (GVars.m_brokenHeart == false) {
						CItem_Mineral mineralOnOrganic = grid[x, y].GetContent() as CItem_Mineral;
						ManageOrganicRegen(x, y, mineralOnOrganic);

						if (mineralOnOrganic == GItems.organicRockDefenseLead) {
							ManageOrganicDefenseLeads(new int2(x, y));
						}
					} else {
						// A true result ends the whole call, so the broken heart changes at most
						// one cell per call.
						if (ManageBrokenHeart(x, y)) {
							return;
						}
					}
				}
			}
		}
	}

	internal void ProcessElectricity(double simuTime, double simuDeltaTime) {
		DllProcessElectricity(ref SWorld.Grid[0,0], ref SItems.ItemsPluginData[0], simuTime, simuDeltaTime);
	}
	
	
	private CItemCell GetContent(int i, int j) {
		return GItems.m_itemsById[SWorld.Grid[i,j].m_contentId] as CItemCell;
	}
	
	/// <summary>
	/// Integer division makes calls join up: when t - dt equals the previous t, t0/period equals
	/// the previous t1/period, so no cell is skipped or visited twice.
	/// </summary>
	private void GetIterators(double t, double dt, int period, out int it0, out int itn) {
		//	because small period more interations than random cells
		int nbCells = m_gridOrder.Length;
		long t0 = (long)((t - dt) * nbCells);
		long t1 = (long)(t * nbCells);
		it0 = (int)(t0/period % nbCells);
		itn = (int)(t1/period - t0/period);
	}
	
	/// <summary>
	/// Same as above for n columns with a fractional period; the division is done in float before
	/// the cast to int.
	/// </summary>
	private void GetIterators(int n, double t, double dt, float period, out int it0, out int itn) {
		//	because small period more interations than random cells
		long t0 = (long)((t - dt) * n);
		long t1 = (long)(t * n);
		it0 = (int)(t0/period % n);
		itn = (int)(t1/period - t0/period);
	}

	private void ProcessMineralForGrass(int i, int j, CItem_MineralDirt mineral, bool initialSimu) {
		CCell[,] grid = SWorld.Grid;

		bool conditionsForGrass = mineral.m_grassConditions.CheckConditionsForGrass(i, j);

		if (conditionsForGrass == true) {
			//	grass can grow if enough water
			grid[i, j].m_contentHP = (ushort)Mathf.Min(grid[i, j].m_contentHP + 5, mineral.m_hpMax);

			if (grid[i, j].HasGrass() == false) {
				// Grass spreads from cells up to two away on the same row or in the side columns.
				// Without such a cell it appears by chance: 0.005, or 0.5 during the initial simu.
				if (grid[i-2, j].HasGrass() || grid[i-1, j].HasGrass() || grid[i+1, j].HasGrass() || grid[i+2, j].HasGrass() 
				|| grid[i-1, j+2].HasGrass() || grid[i-1, j+1].HasGrass() || grid[i-1, j-1].HasGrass() || grid[i-1, j-2].HasGrass()
				|| grid[i+1, j+2].HasGrass() || grid[i+1, j+1].HasGrass() || grid[i+1, j-1].HasGrass() || grid[i+1, j-2].HasGrass()
				|| UnityEngine.Random.value < m_grassSpontaneousGrowChance * (initialSimu ? 100 : 1)) {
					grid[i, j].SetGrass(true);
					grid[i, j].m_contentHP = (ushort)(mineral.m_hpMax - m_grassDamageAtCreation);
				}
			}
		} else {
			//	grass without water die
			if (grid[i, j].HasGrass()) {
				// Without conditions, grass first loses HP and is removed once HP is at most
				// m_hpMax - 10. With m_hpMax 100, new grass at 92 goes to 91, then 90, then is
				// removed on the third visit.
				if (grid[i, j].m_contentHP > mineral.m_hpMax - m_grassDamageBeforeDie) {
					grid[i, j].m_contentHP--;
				} else {
					grid[i, j].SetGrass(false);
				}
			}
		}
	}

	private void ProcessMineralForCreatingPlants(int i, int j, CItem_Mineral mineral, bool initialSimu) {
		CCell[,] grid = SWorld.Grid;

		//	manage creation of new plant spontaneously
		int nbPlantsSupports = mineral.m_plantsSupported.Count;
		// A random start index stops the first supported plant from always being tried first.
		int j0 = UnityEngine.Random.Range(0, nbPlantsSupports);
		for (int iPlant=0; iPlant<nbPlantsSupports; iPlant++) {
			CItem_Plant potentialPlant = mineral.m_plantsSupported[(j0 + iPlant) % nbPlantsSupports];

			//	conditions
			bool isTree = potentialPlant is CItem_Tree;
			// A tree also needs the cell two above the soil to be empty.
			if (potentialPlant.m_conditions.CheckConditionsForPlant(i, j, potentialPlant, true) == false
			|| isTree && grid[i, j+2].GetContent() != null) {
				continue;
			}

			//	count number of nearby similar plants
			int nbOfNearbyplants = 0;
			for (int k=0; k<12; k++) {
				// The 12 offsets cover columns i-2, i-1, i+1 and i+2 on rows j to j+2, leaving out
				// column i.
				int2 p = new int2(i + (k<6 ? -2 : -1) + k/3, j + k%3);
				nbOfNearbyplants += (grid[p.x, p.y].GetContent() == potentialPlant || (isTree && grid[p.x, p.y].GetContent() is CItem_Tree)) ? 1 : 0;
			}
			if (nbOfNearbyplants > potentialPlant.m_nbNearbyPlantsMax) {
				continue;
			}

			//	detect if plant is close to grow
			bool plantCloseToGrow = false;
			for (int k=0; k<30; k++) {
				// The 30 offsets cover columns i-4..i-2 and i+2..i+4 on rows j-1 to j+3.
				int2 p = new int2(i + (k<15 ? -4 : -1) + k/5, j-1 + k%5);
				if (grid[p.x, p.y].GetContent() == potentialPlant) {
					plantCloseToGrow = true;
				}
			}

			//	create plant if not near of another one
			float rand = UnityEngine.Random.value;
			// Away from a same plant, creation needs rand below 0.002. During the initial simu the
			// factor 500 raises this to 1, so creation is almost certain.
			if (plantCloseToGrow == false && rand >= m_plantSpontaneousGrowChance * (initialSimu ? 500 : 1)) {
				continue;
			}

			//	create plant
			SSingleton<SWorld>.Inst.SetContent(i, j + 1, potentialPlant);

			if (isTree) {
				//	need to create full tree at start of game
				if (initialSimu == true && grid[i, j+2].GetContent() == null) {
					SSingleton<SWorld>.Inst.SetContent(i, j + 2, potentialPlant);
				} else {
					grid[i, j + 1].m_contentHP = (ushort)(potentialPlant.m_hpMax / 3f);
				}
			}
		}
	}

	private void ProcessPlant(int i, int j, CItem_Plant plant, bool initialSimu) {
		CCell[,] grid = SWorld.Grid;

		bool isTree = plant is CItem_Tree;
		// Only a tree's lowest cell is processed; that visit also handles the cells above it.
		if (isTree && grid[i, j-1].GetContent() == plant) {
			//	don't process when it's not the root node
			return;
		}

		if (SWorld.Grid[i, j].HasDeadPlant()) {
			//	disappear slowly
			if (isTree == false || UnityEngine.Random.value < 0.1f) {
				SSingleton<SWorld>.Inst.DoDamageToCell(new int2(i, j), 1, 2);
			}
		} else {
			int hpBefore = SWorld.Grid[i, j].m_contentHP;

			//	check if plant still have conditions
			bool hasConditions = plant.m_conditions.CheckConditionsForPlant(i, j-1, plant, false);
			
			//	manage death
			if (hasConditions == false) {
				//	die
				SSingleton<SWorld>.Inst.DoDamageToCell(new int2(i, j), 2, 2);
			} else {
				//	grow tree
				if (isTree && UnityEngine.Random.value < 0.5f) {
					int j0 = 1;
					// j0 ends at the first row above the root that is not part of this tree, which
					// equals the tree's height.
					while(j0 + j < G.m_gs.y && grid[i, j+j0].GetContent() == plant) { j0++; }
					int minVal = SMisc.GetRandomBool(i, j) ? 1 : 0;
					// Growth needs room for the next cell and its left and right neighbours. From
					// the third cell up, or the second when minVal is 0, the cells two columns
					// away must be empty too.
					if (j0 <= (plant as CItem_Tree).m_heightMax - minVal && grid[i, j+j0].GetContent() == null && grid[i-1, j+j0].GetContent() == null && grid[i+1, j+j0].GetContent() == null) {
						if (j0 < 2 + minVal || (grid[i-2, j+j0].GetContent() == null && grid[i+2, j+j0].GetContent() == null)) {
							SSingleton<SWorld>.Inst.SetContent(i, j + j0, plant);
							// When a single-cell tree gains its second cell, the root's HP is
							// restored to m_hpMax.
							if (j0 == 1) {
								grid[i, j].m_contentHP = plant.m_hpMax;
							}
						}
					}
				}

				//	die slowly else
				if (UnityEngine.Random.value < (isTree ? 0.3f : 0.5f)) {
					SSingleton<SWorld>.Inst.DoDamageToCell(new int2(i, j), 1, 2);
				}

				//	manage water consomation
				if (plant.m_conditions.m_waterInMineralMin > 0f) {
					// Plants that need water take 0.05 of water from the soil cell below them each
					// visit, never going below 0.
					grid[i, j-1].m_water = Mathf.Max(0f, grid[i, j-1].m_water - 0.05f);
				}
			}

			//	manage tree HP (every cell shared same HP)
			if (isTree) {
				// Every cell of a tree is lowered to the root's HP, so all its cells share one HP
				// value.
				for (int iy = 1; grid[i, j+iy].GetContent() == plant ; iy++) {
					grid[i, j+iy].m_contentHP = Math.Min(grid[i, j+iy].m_contentHP, grid[i, j].m_contentHP);
				}
			}
			//	manage death display (when change state from living to dead)
			if (hpBefore > m_plantDeadHp && grid[i, j].m_contentHP <= m_plantDeadHp) {
				for (int iy = 0; grid[i, j+iy].GetContent() == plant ; iy++) {
					grid[i, j+iy].SetDeadPlant(true);
				}
			}
		}
	}

	private void ProcessCrystalGrowingOnWater(int i, int j, CItem_Mineral mineral) {
		for (int k=0; k<4; k++) {
			// The break means at most one neighbour turns to crystal per visit.
			int2 p = new int2(i, j) + SMisc.Dirs0to3[k];
			if (SWorld.Grid[p.x, p.y].m_water > 0.1f && SWorld.Grid[p.x, p.y].IsPassable() && SWorld.Grid[p.x, p.y].GetBgSurface() == GSurfaces.bgCrystal
			&& SSingleton<SUnits>.Inst.IsUnitInCell(p) == false) {
				SWorld.Grid[p.x, p.y].m_water = 0f;
				SSingleton<SWorld>.Inst.DestroyCell(p, 2, false);
				SSingleton<SWorld>.Inst.SetContent(p, mineral);
				break;
			}
		}
	}

	/// <summary>
	/// Only cells with no mineral content are handled. The heart is the centre of the organic rect
	/// plus its four direct neighbours, since their squared distance is 0 or 1.
	/// </summary>
	private void ManageOrganicRegen(int i, int j, CItem_Mineral mineral) {
		if (mineral == null) {
			int2 organicCenter = SGame.Mode.GetOrganicRect().center;
			bool isHeart = (new int2(i, j) - organicCenter).sqrMagnitude < 1.44f;

			//	manage defeat when heart is destroyed
			if (isHeart == true) {
				bool foundNearbyHeart = false;
				for (int k=-1; k<2; k++) {
					for (int l=-1; l<2; l++) {
						if (new int2(k, l).sqrMagnitude < 1.2f && SWorld.Grid[organicCenter.x + k, organicCenter.y + l].GetContent() == GItems.organicRockHeart) {
							foundNearbyHeart = true;
						}
					}
				}
				// The heart counts as broken once none of those five cells holds heart rock.
				if (foundNearbyHeart == false) {
					GVars.m_brokenHeart = true;
				}
			}

			//	regenerate organic rock
			CItem rock = isHeart ? GItems.organicRockHeart : GItems.organicRock;
			// Regrowth needs an adjacent cell that already holds the same kind of rock.
			if (SWorld.Grid[i+1, j].GetContent() != rock && SWorld.Grid[i-1, j].GetContent() != rock && SWorld.Grid[i, j+1].GetContent() != rock && SWorld.Grid[i, j-1].GetContent() != rock) {
				return;
			}

			int level = Mathf.Clamp(SWorld.Grid[i, j].GetCustomData(), 0, 7);
			// Random.Range(-2, 2) gives -2 to 1, so ordinary cells gain 1 level on a quarter of
			// visits. Heart cells gain 4 and reach 7 within two visits.
			level = Mathf.Min(7, level + (isHeart ? 4 : Mathf.Max(0, UnityEngine.Random.Range(-2, 2))));

			if (level == 7) {
				// At level 7 the rock is placed if m_contentId is 0. Any other content takes heavy
				// damage instead, which clears room for a later visit.
				if (SWorld.Grid[i, j].m_contentId == 0) {
					SSingleton<SWorld>.Inst.SetContent(new int2(i, j), isHeart ? GItems.organicRockHeart : GItems.organicRock);
				} else {
					SSingleton<SWorld>.Inst.DoDamageToCell(new int2(i, j), (ushort)(isHeart ? 200 : 100), 1, true);		//	destroy organic rock under minerals !!
				}
			} else {
				SWorld.Grid[i, j].SetCustomData(level);
			}
		}
	}

	private bool ManageBrokenHeart(int i, int j) {
		int2 hearth = SGame.Mode.GetOrganicRect().center;

		// On the centre column below the heart, the topmost filled cell is removed, digging down
		// one cell per call.
		if (i == hearth.x && j < hearth.y && SWorld.Grid[i, j+1].GetContent() == null && SWorld.Grid[i, j].GetContent() != null) {
			SSingleton<SWorld>.Inst.DestroyCell(new int2(i, j), 2, false);
		} else if (
		(SWorld.Grid[i, j-1].GetBgSurface() == null && ((SWorld.Grid[i-1, j].GetBgSurface() == null && i > hearth.x && UnityEngine.Random.value < 0.3f)
		|| (SWorld.Grid[i+1, j].GetBgSurface() == null && i < hearth.x && UnityEngine.Random.value < 0.3f) || (i == hearth.x))))
		{
			SSingleton<SWorld>.Inst.DestroyCell(new int2(i, j), 2, false);
			SWorld.Grid[i, j].SetBgSurface(null);
		} else {
			return false;
		}
		return true;
	}

	private void ManageOrganicDefenseLeads(int2 p) {
		// Each lead keeps up to 3 or 4 defence cells around it, depending on whether x + y is even
		// or odd.
		int maxDefenseCount = 3 + (p.x + p.y) % 2;
		CCell[,] grid = SWorld.Grid;
		int2[] dirs = SMisc.Dirs0to7;

		int dirToLead = grid[p.x, p.y].GetCustomData();
		// The custom data holds the lead's direction index, so pc is the cell it came from.
		int2 pc = p - SMisc.Dirs0to3[dirToLead];

		int i0 = UnityEngine.Random.Range(0, 8);
		int nbDefenses = 0;
		int2 pPotentialDef = int2.negative;
		// Counts defence cells around the lead and keeps the last free candidate in a randomly
		// rotated order.
		for (int k=0; k<8; k++) {
			int2 p2 = p + dirs[(k + i0)%8];
			if (grid[p2.x, p2.y].GetContent() == GItems.organicRockDefense) {
				nbDefenses++;
			} else if (grid[p2.x, p2.y].IsOrganicCanBecomeDefense(false)) {
				pPotentialDef = p2;
			}
		}
		if (nbDefenses < maxDefenseCount && pPotentialDef != int2.negative) {
			SSingleton<SWorld>.Inst.SetContent(pPotentialDef, GItems.organicRockDefense);
		}

		int nbNearbyDefense = 0;
		for (int k=0; k<8; k++) {
			int2 p2 = pc + dirs[(k+i0) % 8];
			if (grid[p2.x, p2.y].GetContent() == GItems.organicRockDefense) {
				// Defence cells near the previous position that are not touching this lead or any
				// other lead are left behind. The first one is turned back into organic rock on
				// this visit, and the rest remain for later visits.
				if (Mathf.Abs(p2.x - p.x) > 1 || Mathf.Abs(p2.y - p.y) > 1) {
					bool foundSameLeadNextTo = false;
					for (int l=0; l<8; l++) {
						int2 p3 = p2 + dirs[l];
						if (p3 != p && grid[p3.x, p3.y].GetContent() == GItems.organicRockDefenseLead) {
							foundSameLeadNextTo = true;
						}
					}
					if (foundSameLeadNextTo == false) {
						if (nbNearbyDefense == 0) {
							SSingleton<SWorld>.Inst.SetContent(p2, GItems.organicRock);
						}
						nbNearbyDefense++;
					}
				}
			}
		}

		if (nbNearbyDefense == 0) {
			// With nothing left to clean up, the lead moves forward. It turns left or right 5% of
			// the time, leaves defence behind and passes its direction to the new lead cell.
			int newDirToLead = SMisc.Modulo(dirToLead + (UnityEngine.Random.value < 0.05f ? (UnityEngine.Random.value > 0.5f ? -1 : 1) : 0), 4);
			int2 p2 = p + SMisc.Dirs0to3[newDirToLead];
			if (grid[p2.x, p2.y].IsOrganicCanBecomeDefense(true)) {
				SSingleton<SWorld>.Inst.SetContent(new int2(p.x, p.y), GItems.organicRockDefense);
				SSingleton<SWorld>.Inst.SetContent(new int2(p2.x, p2.y), GItems.organicRockDefenseLead);
				grid[p2.x, p2.y].SetCustomData(newDirToLead);
			} else {
				//	this lead is blocked
				grid[p.x, p.y].SetCustomData(UnityEngine.Random.Range(0, 4));
			}
		}
	}
}
