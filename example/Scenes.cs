using UnityEngine;

/// <summary>
/// The scenes of the build, in build order, as the engine's build settings list them.
/// </summary>
public static partial class Scenes
{
    public static void Register()
    {
        Host.RegisterScene("Main Menu", BuildMainMenu);
        Host.RegisterScene("Stage 1", BuildStage1);
        Host.RegisterScene("Tutorial Stage", BuildTutorialStage);

        // The project's layer collision matrix, as far as these layers go: player and turret shots
        // touch neither the ship, its parts, each other, pickups nor enemy shots; the ship's
        // parts do not touch the ship; enemy shots touch neither enemies, their shields nor each
        // other.
        foreach (int layer in new[] { EnemyPrefabs.PlayerLayer, Art.ShipPartLayer, Art.ShotLayer, EnemyPrefabs.PickupLayer, EnemyPrefabs.EnemyProjectileLayer })
            Physics2D.IgnoreLayerCollision(Art.ShotLayer, layer);
        Physics2D.IgnoreLayerCollision(Art.ShipPartLayer, EnemyPrefabs.PlayerLayer);
        foreach (int layer in new[] { EnemyPrefabs.EnemyLayer, EnemyPrefabs.EnemyShieldLayer, EnemyPrefabs.EnemyProjectileLayer })
            Physics2D.IgnoreLayerCollision(EnemyPrefabs.EnemyProjectileLayer, layer);
    }
}
