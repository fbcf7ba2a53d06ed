/*
 * Makes weapons fire toward the point where the player's Tobii gaze falls, when the FireAtGaze
 * setting is on. While a valid, fresh gaze point exists, Prefix skips the game's own Fire.
 * Postfix, which Harmony still runs, then does the firing itself. It aims through
 * UpdateFireDirection, then sets the weapon's private state, launches the attack, spends ammo,
 * raises OnFire and records stats through reflection helpers. When the setting is off or the gaze
 * is invalid or stale, the original Fire runs and Postfix returns early.
 */
using UnityEngine;
using System.Reflection;
using Harmony;
using Tobii.Gaming;

namespace EyeTrackingPlugin {
    [HarmonyPatch(typeof(WeaponScript))]
    [HarmonyPatch("Fire")]
    public class WeaponScriptFirePatch {
        
        /// <summary>
        /// Shared by UpdateFireDirection and Postfix. It holds the last computed aim, starts as
        /// identity, and stays unchanged whenever UpdateFireDirection finds the gaze unusable.
        /// </summary>
        private static Quaternion _fireRotation = Quaternion.identity;
        
        /// <summary>
        /// Looked up on every access rather than cached.
        /// </summary>
        private static ExtendedView ExtendedView {
            get { return StageScript.Instance?.PlayerMove?.cameraObject.GetComponent<ExtendedView>(); }
        }

        private static void UpdateFireDirection() {
            var gazePoint = TobiiAPI.GetGazePoint();
            if (!gazePoint.IsValid || Utils.IsStale(gazePoint)) {
                return;
            }
            
            var cameraObject = StageScript.Instance.PlayerMove.cameraObject;
            // The gaze point is placed 1000 units deep, so ScreenToWorldPoint gives a point far
            // out along the gaze ray. For example, a gaze at the screen centre maps to a point
            // 1000 units straight ahead of the extended-view camera.
            var gaze = new Vector3(gazePoint.Screen.x, gazePoint.Screen.y, 1000);
            var gazeWorldPoint = ExtendedView.CameraWithExtendedView.ScreenToWorldPoint(gaze);
            var fireTarget = gazeWorldPoint;
            var fireOrigin = cameraObject.transform.position;
            var fireDirection = gazeWorldPoint - fireOrigin;
            var maxDist = 100;
            var hit = new RaycastHit();
            // Only level geometry within 100 units can shorten the target. A wall at 40 units
            // makes its hit point the target, while a wall at 300 units leaves the far 1000-unit
            // point.
            if (Physics.Raycast(fireOrigin, fireDirection, out hit, maxDist, 1 << GameGlobals.LayerLevel)) {
                fireTarget = hit.point;
            }

            // Aims from the weapon's attack point when it has one, so the rotation points from
            // where the shot leaves toward the gaze target.
            var rotationOrigin = StageScript.Instance.PlayerMove.CurrentWeapon.AttackTransform != null
                ? StageScript.Instance.PlayerMove.CurrentWeapon.AttackTransform.transform.position
                : fireOrigin;
            _fireRotation = Quaternion.LookRotation(fireTarget - rotationOrigin);
        }

        public static bool Prefix(WeaponScript __instance) {
            if (SettingsManager.GetSettings().FireAtGaze.Enabled) {
                var gazePoint = TobiiAPI.GetGazePoint();
                if (gazePoint.IsValid) {
                    // Returning false skips the original Fire. This happens only for a valid gaze
                    // point that is not stale, which is the case in which Postfix takes over.
                    return Utils.IsStale(gazePoint);
                }
            }
            
            return true;
        }
        
        public static void Postfix(WeaponScript __instance, WeaponScript.WeaponAttackType attackIndex) {
            if (!SettingsManager.GetSettings().FireAtGaze.Enabled) {
                return;
            }
            
            var gazePoint = TobiiAPI.GetGazePoint();
            // These checks mirror the Prefix test, so this path runs for the calls whose original
            // Fire was skipped.
            if (!gazePoint.IsValid || Utils.IsStale(gazePoint)) {
                return;
            }
            
            // Reimplementation of `Fire` method
            UpdateFireDirection();
            
            Utils.SetPrivateField(__instance, "weaponState", WeaponScript.WeaponStates.firing);
            Utils.SetPrivateField(__instance, "lastShotType", attackIndex);
            Utils.SetPrivateField(__instance, "lastShot", Time.time);
            // Read back from the field just written, so this is true when attackIndex is
            // alternate. It selects the alternate or primary effect, chance, behaviour and mana
            // cost for the rest of the method.
            var isAlternate = Utils.GetPrivateField<WeaponScript.WeaponAttackType>(__instance, "lastShotType") ==
                              WeaponScript.WeaponAttackType.alternate;
            var chance = isAlternate ? __instance.AlternateEffectChance : __instance.EffectChance;
            var stateEffect = new StateEffect(isAlternate ? __instance.AlternateEffect : __instance.Effect, chance);
            // Camera.main's position is the attack origin in the first branch and the ray origin
            // in the second.
            Vector3 position = Camera.main.transform.position;
            AttackBehaviour attackBehaviour = null;
            // Without an attack point, the attack starts at the camera and uses the gaze rotation
            // directly.
            if(__instance.AttackTransform == null)
            {
                attackBehaviour = !isAlternate ? Utils.GetPrivateField<AttackBehaviour>(__instance, "attackBehaviour") : Utils.GetPrivateField<AttackBehaviour>(__instance, "alternateAttackBehaviour");
                // The damage multiplier is the player's DamageBoost times the boost for this
                // weapon's category.
                attackBehaviour.Attack(
                    Utils.GetPrivateField<PlayerMoveScript>(__instance, "playerMoveScript").hitbox,
                    Teams.Player, 
                    position,
                    _fireRotation,
                    (float)Utils.GetPrivateField<PlayerLogicScript>(__instance, "playerLogicScript").DamageBoost * (float) Utils.GetPrivateField<PlayerLogicScript>(__instance, "playerLogicScript").CategoryDamageBoost(__instance.weaponCategory),
                    stateEffect
                );
            }
            else
            {
                var hit = new RaycastHit();
                var requiredPosition = __instance.AttackTransform.transform.position;
                // The default target lies 100 units along the gaze rotation from the camera, and
                // it is used when the ray below hits nothing.
                var requiredTarget = position + _fireRotation * Vector3.forward * 100;
                if (Physics.Raycast(position, _fireRotation * Vector3.forward, out hit, 100f, 1 << GameGlobals.LayerLevel))
                {
                    // Hits closer than 5 units are pushed out to 5 units along the ray. A hit at 3
                    // units gives a target 5 units ahead, while a hit at 20 units uses the hit
                    // point itself.
                    requiredTarget = (hit.distance <= 5.0 ? position + _fireRotation * Vector3.forward * 5f : hit.point);
                }
                attackBehaviour = !isAlternate ? Utils.GetPrivateField<AttackBehaviour>(__instance, "attackBehaviour") : Utils.GetPrivateField<AttackBehaviour>(__instance, "alternateAttackBehaviour");
                // The attack leaves from the attack point toward that target, so its rotation can
                // differ from the camera-based gaze rotation.
                Quaternion attackRotation = Quaternion.LookRotation(requiredTarget - requiredPosition);
                if (Utils.GetPrivateField<PlayerMoveScript>(__instance, "playerMoveScript").AutoAim)
                {
                    // Auto-aim may rewrite both the target and the rotation through the ref
                    // arguments before the attack is launched.
                    __instance.AutoAim(attackBehaviour, requiredPosition, ref requiredTarget, ref attackRotation);
                }
                attackBehaviour.Attack(Utils.GetPrivateField<PlayerMoveScript>(__instance, "playerMoveScript").hitbox, Teams.Player, requiredPosition, attackRotation, (float)Utils.GetPrivateField<PlayerLogicScript>(__instance, "playerLogicScript").DamageBoost * (float)Utils.GetPrivateField<PlayerLogicScript>(__instance, "playerLogicScript").CategoryDamageBoost(__instance.weaponCategory), stateEffect);
            }
            // Ammo is charged at the mana cost of the chosen attack. Then OnFire, the player move
            // script and the stats are notified, and the shot counter is increased.
            Utils.GetPrivateField<PlayerLogicScript>(__instance, "playerLogicScript").UseAmmo(__instance.weaponCategory, isAlternate ? __instance.AlternateManaUsage : __instance.ManaUsage, isAlternate);
            // OnFire is raised only when GetEvent returns something non-null for it.
            if (Utils.GetEvent(__instance, "OnFire") != null) {
                Utils.FireEvent(__instance, "OnFire");
            }
            Utils.GetPrivateField<PlayerMoveScript>(__instance, "playerMoveScript").WeaponFired(__instance);
            GameStats.AddWeaponShot(__instance.Id, isAlternate ? __instance.AlternateManaUsage : __instance.ManaUsage);
            Utils.SetPrivateField(__instance, "totalShots", Utils.GetPrivateField<int>(__instance, "totalShots") + 1);
        }
    }
}
