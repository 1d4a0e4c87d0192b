// Native world simulation: shared types and state (layouts mirror src/CCell.cs and CItem_PluginData).
#pragma once
#include <cstddef>
#include <cstdint>
#include <vector>

struct CCell {
	float water, forceX, forceY;
	int32_t flags;
	uint16_t contentId, contentHP, backwallId;
	uint8_t bgSurfaceId, light, electricity, temp;
	uint16_t pad;
};
static_assert(sizeof(CCell) == 28, "CCell layout");

struct ItemData {
	float weight;
	int32_t electricValue, electricOutlet, anchor, lightIntensity, isBlock, isBlockDoor,
		isReceivingForces, isMineral, isDirt, isPlant, isLavaPlant;
};
static_assert(sizeof(ItemData) == 48, "CItem_PluginData layout");

struct int2 { int32_t x, y; };
struct Vector2 { float x, y; };

enum {
	Flag_IsLava = 1 << 0, Flag_IsBurning = 1 << 1, Flag_WaterFall = 1 << 2,
	Flag_StreamLFast = 1 << 3, Flag_StreamRFast = 1 << 4,
	Flag_HasWireRight = 1 << 5, Flag_HasWireTop = 1 << 6,
	Flag_HasGrass = 1 << 8, Flag_DeadPlant = 1 << 10, Flag_CustomData0 = 1 << 11,
};

struct Sim {
	int W = 0, H = 0, nbThreads = 4;
	uint32_t tick = 0;
	std::vector<float> flow;		// water: 4 outflows per cell (down, left, right, up)
	std::vector<uint16_t> info;		// water: per-cell bits from the first phase
	std::vector<uint32_t> seen;		// water: lava cells reached from the source
	std::vector<int> parent, supply, demand, stamp;	// electricity: union-find over cell corners
	std::vector<int> dist;			// forces: distance to a hold
	std::vector<float> acc;			// forces: load carried
	std::vector<int> forceTouched;	// cells whose forces were written by the last call
};
extern Sim g_sim;

void Log(const char* fmt, ...);
void ParallelFor(int n, void (*fn)(void*, int, int), void* ctx);

inline int Idx(int x, int y) { return x * g_sim.H + y; }
// Blocks stop fluids and light; a door blocks only while closed (custom flag 0 clear).
inline bool Blocked(const CCell& c, const ItemData* items) {
	if (c.contentId == 0) return false;
	const ItemData& d = items[c.contentId];
	return d.isBlockDoor ? !(c.flags & Flag_CustomData0) : d.isBlock != 0;
}
inline bool IsSky(const CCell& c, const ItemData* items) {
	return c.bgSurfaceId == 0 && c.backwallId == 0 && !Blocked(c, items);
}
// Cheap deterministic random in [0,1) from a cell and the call counter.
inline float Rand(int i, uint32_t salt) {
	uint32_t h = (uint32_t)i * 2654435761u ^ (salt + 0x9e3779b9u) * 2246822519u;
	h ^= h >> 15; h *= 2246822519u; h ^= h >> 13; h *= 3266489917u; h ^= h >> 16;
	return (h >> 8) * (1.0f / 16777216.0f);
}
