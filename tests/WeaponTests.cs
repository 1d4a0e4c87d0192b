/*
 * Tests weapons inside the Arena: a weapon is put in the bar and selected with Take, the player
 * and a monster are placed, Fire aims at a world point and holds the left button for a number of
 * frames, and the results are read from bullets, hit points and cells. Weapon items are shared
 * objects, so Take and Drop both reset them, and heating or cooldown do not carry from one test to
 * the next. The last test turns a monster aggressive and follows its bullet to the player.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
	[Collection("6 Weapons")]
	public class WeaponTests
	{
		/// <summary>Puts the weapon in the bar and selects it with its number key.</summary>
		static CItem_Weapon Take(CItem_Weapon weapon)
		{
			// Clears state left on the shared item, such as heating and the last fire time.
			weapon.Reset();
			SSingleton<SItems>.Inst.AddToInventory(weapon);
			Game.Select(weapon);
			return weapon;
		}

		static void Drop(CItem_Weapon weapon)
		{
			SSingleton<SItems>.Inst.RemoveFromInventory(weapon, 1, true);
			weapon.Reset();
		}

		/// <summary>Aims at the world point and clicks the left button for that many frames.</summary>
		static void Fire(Vector2 target, int frames = 1)
		{
			Game.MouseAtWorld(target);
			Game.Step(2);
			// Fails early if a GUI element holds the focus, since the click would then not reach
			// the weapon.
			Assert.Null(SDisplay.Inst.GetFocus());
			Input.SetMouseButton(0, true);
			for (int i = 0; i < frames; i++)
			{
				// The world point is converted again each frame, in case the view moved.
				Game.MouseAtWorld(target);
				Game.Step();
			}
			Input.SetMouseButton(0, false);
			Game.Step();
		}

		[Fact]
		public void TheSelectedWeaponFiresOnClickWithinItsCooldownAndTheBulletHurtsAMonster()
		{
			using (Arena a = new Arena())
			{
				CItem_Weapon rifle = Take(GItems.gunRifle);
				Arena.Put(new Vector2(a.X0 - 4.5f, a.Y0));
				CUnitMonster m = Arena.Spawn(GUnits.dweller2, new Vector2(a.X0 + 3.5f, a.Y0));
				Game.Step(10);
				float hp = m.GetHp();

				// Three held frames yield one bullet: after the first shot the cooldown blocks the
				// rest, so heating equals one shot's worth.
				Fire(m.PosCenter, 3);
				Assert.Single(G.m_bullets, b => b.m_attacker == Arena.Player);
				Assert.Equal(rifle.m_heatingPerShot, rifle.m_heating, 3);
				float fired = rifle.m_lastTimeFired;
				Assert.True(rifle.IsInCooldown());
				// A click during the cooldown leaves the last fire time unchanged.
				Fire(m.PosCenter);
				Assert.Equal(fired, rifle.m_lastTimeFired);

				Arena.StepUntil(() => m.GetHp() < hp, 60);
				// At least the attack's damage minus the monster's armour must be lost.
				Assert.True(hp - m.GetHp() >= rifle.m_attackDesc.m_damage - m.GetArmor());
				Arena.StepUntil(() => !rifle.IsInCooldown(), 60);
				Fire(m.PosCenter);
				Assert.NotEqual(fired, rifle.m_lastTimeFired);
				Drop(rifle);
			}
		}

		[Fact]
		public void ARocketExplodesAndDamagesUnitsAndCellsAround()
		{
			using (Arena a = new Arena())
			{
				// A rock wall, and a monster held in the cell before it
				for (int y = a.Y0; y < a.Y0 + 4; y++)
					SWorld.Inst.SetContent(a.X0 + 6, y, GItems.rock);
				// The rock at X0+4 and the wall at X0+6 keep the monster's cell at X0+5 between
				// them.
				SWorld.Inst.SetContent(a.X0 + 4, a.Y0, GItems.rock);
				CItem_Weapon gun = Take(GItems.gunRocket);
				Arena.Put(new Vector2(a.X0 - 4.5f, a.Y0));
				CUnitMonster m = Arena.Spawn(GUnits.dweller2, new Vector2(a.X0 + 5.5f, a.Y0));
				Game.Step(10);
				float hp = m.GetHp(), hpPlayer = Arena.Player.GetHp();

				// Aimed inside the wall's cell at row Y0+2, so the blast reaches wall rows Y0+1
				// and Y0+2 and the monster next to them, but not the player ten cells away.
				Fire(new Vector2(a.X0 + 6.2f, a.Y0 + 2.5f));
				Arena.StepUntil(() => G.m_bullets.Count == 0, 120);
				Assert.True(m.GetHp() < hp);
				Assert.True(SWorld.Grid[a.X0 + 6, a.Y0 + 2].m_contentHP < GItems.rock.m_hpMax);
				Assert.True(SWorld.Grid[a.X0 + 6, a.Y0 + 1].m_contentHP < GItems.rock.m_hpMax);
				Assert.Equal(hpPlayer, Arena.Player.GetHp());
				Drop(gun);
			}
		}

		[Fact]
		public void TheStormGunStrikesTheMonsterNearTheAim()
		{
			using (Arena a = new Arena())
			{
				CItem_Weapon gun = Take(GItems.gunStorm);
				Arena.Put(new Vector2(a.X0 - 8.5f, a.Y0));
				CUnitMonster m = Arena.Spawn(GUnits.dweller2, new Vector2(a.X0 + 4.5f, a.Y0));
				Game.Step(10);
				float hp = m.GetHp(), hpPlayer = Arena.Player.GetHp();

				// Aimed two cells right of and one above the monster; the strike still lands on
				// it, and no bullet is used.
				Fire(m.PosCenter + new Vector2(2, 1));
				Assert.True(m.GetHp() < hp);
				Assert.Single(SSingleton<SItems>.Inst.GetLightningStrikes());
				Assert.Empty(G.m_bullets);
				Assert.Equal(hpPlayer, Arena.Player.GetHp());
				Drop(gun);
			}
		}

		[Fact]
		public void AMonsterBulletHurtsThePlayerAndNotOtherMonsters()
		{
			using (Arena a = new Arena())
			{
				CUnitPlayer p = Arena.Player;
				CUnitMonster firefly = Arena.Spawn(GUnits.firefly1, new Vector2(a.X0 + 3.5f, a.Y0 + 1));
				firefly.SetAggressiveAndPropagate(true);
				float hp = p.GetHp();
				CBullet b = null;
				Arena.StepUntil(() => (b = G.m_bullets.FirstOrDefault(x => x.m_attacker == firefly)) != null, 300);

				// Another monster right in the bullet's way
				Vector2 dir = SMisc.GetVector(b.m_angle, 1);
				// Spawn takes the feet position, so half a cell ahead and 0.35 below the bullet
				// puts the hound's body across its path.
				CUnitMonster other = Arena.Spawn(GUnits.hound1, b.m_pos + 0.5f * dir - Vector2.up * 0.35f);
				float hpOther = other.GetHp();
				Arena.StepUntil(() => !G.m_bullets.Contains(b), 120);
				// The bullet must end inside the player's collision box or within 0.8 of his
				// centre.
				Assert.True(p.GetRectCol().Contains(b.m_pos) || (p.PosCenter - b.m_pos).magnitude < 0.8f, "stopped on the player");
				Assert.True(p.GetHp() < hp);
				Assert.Equal(hpOther, other.GetHp());
			}
		}
	}
}
