// Water and lava: a compressible cellular flow (a full cell holds 1, each cell of depth adds 0.1 of
// pressure). Phase 1 reads the grid and writes per-cell outflows; phase 2 applies them. Both phases
// run on column ranges in threads, each thread writing only its own cells.
#include "Sim.h"
#include <algorithm>
#include <atomic>
#include <cmath>
#include <mutex>

namespace {

const float MaxCompress = 0.1f, MinMass = 0.0001f, MinFlow = 0.005f, LavaSpeed = 0.25f, EruptionPressure = 40;
enum {
	I_Lava = 1, I_Fall = 2, I_StreamL = 4, I_StreamR = 8, I_Ignite = 16, I_Extinguish = 32,
	I_Moist = 64, I_Fluid = 128, I_Blocked = 256, I_Dry = 512, I_Clean = 1024,
};
const int FluidFlags = Flag_IsLava | Flag_WaterFall | Flag_StreamLFast | Flag_StreamRFast;

struct WaterCtx {
	CCell* g;
	const ItemData* it;
	float dt;
	uint32_t salt;
	bool melting;
	int32_t* events;
	std::atomic<int> nbEvents{0};
	std::mutex mtx;
};

// Mass the lower of two stacked cells holds at rest when together they hold total.
float Stable(float total) {
	if (total <= 1) return 1;
	if (total < 2 + MaxCompress) return (1 + total * MaxCompress) / (1 + MaxCompress);
	return (total + MaxCompress) / 2;
}

void AddEvent(WaterCtx& c, int kind, int idx) {
	if (c.nbEvents.load() >= 21) return;
	std::lock_guard<std::mutex> lock(c.mtx);
	int v = kind * 10000000 + idx, n = c.nbEvents.load();
	for (int k = 0; k < n; k++) if (c.events[k] == v) return;
	if (n < 21) { c.events[n] = v; c.nbEvents.store(n + 1); }
}

inline bool IsLavaFluid(const CCell& c) { return (c.flags & Flag_IsLava) && c.water > 0.05f; }

void Phase1(void* p, int b, int e) {
	WaterCtx& c = *(WaterCtx*)p;
	const int W = g_sim.W, H = g_sim.H;
	const CCell* g = c.g;
	const ItemData* it = c.it;
	const float dt = c.dt;
	for (int x = 1 + b; x < 1 + e; x++) {
		const bool moistTurn = ((x + (c.salt >> 4)) & 7) == 0;
		for (int y = 1; y < H - 1; y++) {
			const int i = x * H + y, nb[4] = { i - 1, i - H, i + H, i + 1 };	// down, left, right, up
			const CCell& cell = g[i];
			const ItemData& d = it[cell.contentId];
			uint16_t bits = 0;

			// Fire: plants and grass catch fire from lava (plants also from burning neighbours).
			if ((cell.flags & Flag_IsBurning) || (cell.contentId && (d.isPlant || (cell.flags & Flag_HasGrass)))) {
				bool flammable = cell.contentId && ((d.isPlant && !d.isLavaPlant && !(cell.flags & Flag_DeadPlant)) || (d.isMineral && (cell.flags & Flag_HasGrass)));
				if (cell.flags & Flag_IsBurning) {
					if (!flammable || (!(cell.flags & Flag_IsLava) && cell.water > 0.3f)) bits |= I_Extinguish;
					else if (Rand(i, c.salt + 1) < dt * 0.5f) AddEvent(c, 2, i);
				} else if (flammable) {
					float chance = IsLavaFluid(cell) ? 2 : 0;
					for (int k = 0; k < 4; k++) {
						if (IsLavaFluid(g[nb[k]])) chance = 2;
						else if (d.isPlant && (g[nb[k]].flags & Flag_IsBurning) && chance < 0.3f) chance = 0.3f;
					}
					if (Rand(i, c.salt + 2) < dt * chance) bits |= I_Ignite;
				}
			}

			if (Blocked(cell, it)) {
				bits |= I_Blocked | ((cell.flags & FluidFlags) ? I_Clean : 0) | ((!d.isMineral && cell.water != 0) ? I_Dry : 0);
				// Soil moisture (every 8th step per column): minerals soak up neighbouring water, dirt
				// also from wet minerals; it dries slowly.
				if (d.isMineral && moistTurn) {
					const float dt8 = dt * 8;
					float mo = std::min(std::max(cell.water, 0.f), 1.f), src = 0;
					bool hot = false;
					for (int k = 0; k < 4; k++) {
						const CCell& n = g[nb[k]];
						if (!Blocked(n, it)) {
							if (n.water > 0.01f) { if (n.flags & Flag_IsLava) hot = true; else src = std::max(src, std::min(1.f, n.water)); }
						} else if (d.isDirt && it[n.contentId].isMineral) src = std::max(src, std::min(1.f, n.water) - 0.1f);
					}
					if (hot) mo = std::max(0.f, mo - dt8 * 0.5f);
					else if (src > mo) mo += (src - mo) * std::min(1.f, dt8 * 0.2f);
					else mo = std::max(0.f, mo - dt8 * 0.002f);
					g_sim.flow[(size_t)i * 4] = mo;
					bits |= I_Moist;
				}
				g_sim.info[i] = bits;
				continue;
			}

			const float m = cell.water;
			// Falling: this cell holds or is about to receive fluid and the cell below is open and not full.
			if ((m > MinMass || g[nb[3]].water > MinMass) && y > 1 && !Blocked(g[nb[0]], it) && g[nb[0]].water < 0.99f) bits |= I_Fall;
			if (m > MinMass) {
				const bool lava = (cell.flags & Flag_IsLava) != 0;
				const bool in[4] = { y > 1, x > 1, x < W - 2, y < H - 2 };
				float* f = &g_sim.flow[(size_t)i * 4];
				f[0] = f[1] = f[2] = f[3] = 0;
				bits |= I_Fluid | (lava ? I_Lava : 0);
				bool open[4];
				for (int k = 0; k < 4; k++) {
					const CCell& n = g[nb[k]];
					open[k] = in[k] && !Blocked(n, it) && (n.water < MinMass || ((n.flags & Flag_IsLava) != 0) == lava);
				}
				const float speed = lava ? LavaSpeed : 1.f;
				float rem = m, fl;
				if (open[0]) {
					float mb = g[nb[0]].water;
					fl = Stable(rem + mb) - mb;
					if (fl > MinFlow) fl *= 0.5f;
					f[0] = fl = std::min(std::max(fl * speed, 0.f), std::min(1.f, rem));
					rem -= fl;
				}
				for (int k = 1; k < 3; k++) {
					if (!open[k] || rem <= 0) continue;
					fl = (m - g[nb[k]].water) / 4;
					if (fl > MinFlow) fl *= 0.5f;
					f[k] = fl = std::min(std::max(fl * speed, 0.f), rem);
					rem -= fl;
				}
				if (open[3] && rem > 0) {
					fl = rem - Stable(rem + g[nb[3]].water);
					if (fl > MinFlow) fl *= 0.5f;
					f[3] = std::min(std::max(fl * speed, 0.f), std::min(1.f, rem));
				}
				if (f[2] - f[1] > 0.02f) bits |= I_StreamR;
				if (f[1] - f[2] > 0.02f) bits |= I_StreamL;

				for (int k = 0; k < 4; k++) {
					if (!in[k]) continue;
					const CCell& n = g[nb[k]];
					const ItemData& dn = it[n.contentId];
					bool blocked = Blocked(n, it);
					if (lava) {
						// Lava touching water turns into a block (kind 0); in an eruption, lava under
						// pressure melts the mineral above it (kind 1).
						if (!blocked && m > 0.01f && n.water > 0.01f && !(n.flags & Flag_IsLava)) AddEvent(c, 0, i);
						if (k == 3 && c.melting && blocked && dn.isMineral && m > 2 && Rand(i, c.salt + 3) < dt * 0.02f * std::min(m - 2, 20.f)) AddEvent(c, 1, nb[k]);
					} else if (blocked) {
						// Water under pressure wears non-mineral blocks; standing water drowns grass below it (kind 2).
						if (!dn.isMineral && m > 1.05f && Rand(nb[k], c.salt + 4) < dt * 0.02f * (m - 1)) AddEvent(c, 2, nb[k]);
						if (k == 0 && dn.isMineral && (n.flags & Flag_HasGrass) && m > 0.5f && Rand(nb[k], c.salt + 5) < dt * 0.05f) AddEvent(c, 2, nb[k]);
					}
				}
			}
			g_sim.info[i] = bits;
		}
	}
}

void Phase2(void* p, int b, int e) {
	WaterCtx& c = *(WaterCtx*)p;
	const int H = g_sim.H;
	const float* flow = g_sim.flow.data();
	const uint16_t* info = g_sim.info.data();
	for (int x = 1 + b; x < 1 + e; x++) {
		for (int y = 1; y < H - 1; y++) {
			const int i = x * H + y;
			const uint16_t bits = info[i];
			const int from[4] = { i + 1, i + H, i - H, i - 1 };	// above flowing down, right flowing left, ...
			const bool inflow = !(bits & I_Blocked) && ((info[from[0]] | info[from[1]] | info[from[2]] | info[from[3]]) & I_Fluid);
			if (!inflow && !(bits & (I_Fluid | I_Moist | I_Ignite | I_Extinguish | I_Dry | I_Clean))) continue;
			CCell& cell = c.g[i];
			float m = cell.water;
			int flags = cell.flags & ~(Flag_WaterFall | Flag_StreamLFast | Flag_StreamRFast);
			if (bits & I_Ignite) flags |= Flag_IsBurning;
			if (bits & I_Extinguish) flags &= ~Flag_IsBurning;
			if (bits & I_Blocked) {
				if (bits & I_Moist) m = flow[(size_t)i * 4];
				if (bits & I_Dry) m = 0;
				flags &= ~Flag_IsLava;
			} else {
				float inLava = 0, inWater = 0;
				for (int k = 0; k < 4; k++) {
					const uint16_t nbits = info[from[k]];
					if (!(nbits & I_Fluid)) continue;
					float v = flow[(size_t)from[k] * 4 + k];
					if (v > 0) (nbits & I_Lava ? inLava : inWater) += v;
				}
				if (bits & I_Fluid) {
					const float* f = &flow[(size_t)i * 4];
					m -= f[0] + f[1] + f[2] + f[3];
				}
				m += inLava + inWater;
				bool lava = (bits & I_Fluid) ? (bits & I_Lava) != 0 : inLava > inWater;
				if (m < 0.003f) m = std::max(0.f, m - c.dt * 0.0005f);	// thin films evaporate
				if (m < MinMass) { m = 0; lava = false; }
				flags = lava ? flags | Flag_IsLava : flags & ~Flag_IsLava;
				if (m > 0) {
					if (bits & I_Fall) flags |= Flag_WaterFall;
					if (bits & I_StreamL) flags |= Flag_StreamLFast;
					if (bits & I_StreamR) flags |= Flag_StreamRFast;
				}
			}
			if (m != cell.water) cell.water = m;
			if (flags != cell.flags) cell.flags = flags;
		}
	}
}

// The lava connected to the open cells of the bottom rows is pushed by the pressure: it is kept
// at the mass of a column reaching height 3 + (pressure - 1) * 10, and drains above it.
void LavaPump(CCell* g, const ItemData* it, float pressure, uint32_t stamp) {
	Sim& s = g_sim;
	const int W = s.W, H = s.H;
	if (s.seen.size() != (size_t)W * H) s.seen.assign((size_t)W * H, 0);
	const float top = 3 + (pressure - 1) / MaxCompress;
	std::vector<int> queue;
	for (int x = 1; x < W - 1; x++) {
		for (int y = 1; y < 4 && y < H - 1; y++) {
			int i = x * H + y;
			if (Blocked(g[i], it)) continue;
			g[i].flags |= Flag_IsLava;
			s.seen[i] = stamp;
			queue.push_back(i);
		}
	}
	for (size_t q = 0; q < queue.size(); q++) {
		const int i = queue[q], x = i / H, y = i % H;
		CCell& c = g[i];
		if (y <= top) c.water = std::max(c.water, 1 + (top - y) * MaxCompress);
		else c.water = std::max(0.f, c.water * 0.98f - 0.01f);
		const int nb[4] = { i - 1, i - H, i + H, i + 1 };
		const bool in[4] = { y > 1, x > 1, x < W - 2, y < H - 2 };
		for (int k = 0; k < 4; k++) {
			const CCell& n = g[nb[k]];
			if (in[k] && s.seen[nb[k]] != stamp && (n.flags & Flag_IsLava) && n.water > 0.02f && !Blocked(n, it)) {
				s.seen[nb[k]] = stamp;
				queue.push_back(nb[k]);
			}
		}
	}
}

}

extern "C" int32_t DllProcessWaterMT(CCell* g, const ItemData* it, double simuTime, double dt, int32_t isRaining,
	int32_t yRain, float cloudCenter, int32_t cloudRadius, float lavaPressure, int32_t* events) {
	Sim& s = g_sim;
	if (events) for (int k = 0; k < 21; k++) events[k] = -1;
	if (!g || !it || !events) return -2;
	if (s.W == 0) return -1;
	(void)simuTime;
	const int W = s.W, H = s.H;
	int nbIter = std::min(8, std::max(1, (int)std::lround(dt * 60)));
	WaterCtx c;
	c.g = g; c.it = it; c.events = events;
	c.dt = (float)(dt / nbIter);
	c.melting = lavaPressure > EruptionPressure;
	for (int iter = 0; iter < nbIter; iter++) {
		c.salt = ++s.tick * 16;
		// Rain: drops at the cloud height, over the cloud (or the whole width when isRaining is 2).
		// Under the cloud it falls dense enough for the drawn drops to raise the rain rate.
		if (isRaining && yRain >= 1 && yRain <= H - 2) {
			int x0 = 1, x1 = W - 2;
			if (isRaining == 1) {
				x0 = std::max(x0, (int)std::ceil(cloudCenter - cloudRadius));
				x1 = std::min(x1, (int)std::floor(cloudCenter + cloudRadius));
			}
			float amount = (isRaining == 1 ? 0.3f : 0.036f) * c.dt, chance = amount / 0.003f;
			for (int x = x0; x <= x1; x++) {
				CCell& cell = g[Idx(x, yRain)];
				if (Blocked(cell, it) || (cell.flags & Flag_IsLava)) continue;
				if (chance >= 1) cell.water += amount;
				else if (Rand(x, c.salt) < chance) cell.water += 0.003f;
			}
		}
		if (lavaPressure > 0) LavaPump(g, it, lavaPressure, s.tick);
		ParallelFor(W - 2, Phase1, &c);
		ParallelFor(W - 2, Phase2, &c);
	}
	return c.nbEvents.load();
}
