/*
 * Each test builds its own Level, which resets the static engine, drives the player with Play
 * lines and checks the resulting Rigidbody, transform, cursor, spray and statue values. Timings
 * count 0.02 s frames, so x30 is 0.6 s and x60 one second. The engine's state is static, so these
 * tests must not overlap; xUnit runs the tests of one class one after another.
 */
using UnityEngine;
using Xunit;

// One test a job, played with keys through the level that the example builds and the frame loop.
public class GameTests
{
    readonly Level level = new Level();

    Vector3 Position => level.player.transform.position;
    Vector3 Velocity => level.player.velocity;
    /// <summary>
    /// Horizontal speed only, so jumping and falling don't count.
    /// </summary>
    float Speed => new Vector3(Velocity.x, 0f, Velocity.z).magnitude;

    [Fact]
    public void WalkFollowsTheCameraAndStops()
    {
        // The cursor checks come after the first Play because Start runs inside the first Frame;
        // yaw=90 points forward along +x, so the speed shows in Velocity.x.
        level.Play("W yaw=90 x30");
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);
        Assert.InRange(level.player.transform.eulerAngles.y, 89f, 91f);
        for (int i = 0; i < 30; i++)
        {
            level.Play("W");
            Assert.InRange(Speed, 4.5f, 5.5f);
            Assert.InRange(Velocity.x, 4.5f, 5.5f);
        }
        level.Play("x60");
        Assert.Equal(0f, Speed);
    }

    [Fact]
    public void SprintGoesPastTopSpeed()
    {
        level.Play("W LeftShift yaw=90 x40");
        for (int i = 0; i < 30; i++)
        {
            level.Play("W LeftShift");
            Assert.InRange(Speed, 7.5f, 8.5f);
        }
    }

    [Fact]
    public void JumpOnlyFromTheGround()
    {
        level.Play("Space");
        level.Play("x10");
        // The ball rests at y 0.5, so above 1 means it rose more than half a unit.
        Assert.True(Position.y > 1f);
        float rising = Velocity.y;
        // A press in the air: vertical speed must still drop, so there is no second jump.
        level.Play("Space");
        level.Play("x1");
        Assert.True(Velocity.y < rising);
        level.Play("x60");
        // Back at rest: ground top 0 plus radius 0.5, to three places.
        Assert.Equal(0.5f, Position.y, 3);

        // Hanging from the ledge, a press as the first jump's half second runs out still jumps.
        level.Play("W yaw=270 x60");
        // yaw=270 faces -x, toward the ledge, whose +x face is at x -4.
        level.Play("W Space x24");
        level.Play("x2");
        level.Play("Space");
        level.Play("x1");
        Assert.True(Velocity.y > 0f);
    }

    [Fact]
    public void WallSlideSlipWallJumpAndLedge()
    {
        // Against the block's side, its top above head height.
        level.player.transform.position = new Vector3(-3.5f, 1.5f, 0f);
        // At x -3.5 the radius reaches the ledge face at x -4, and the ledge top at y 2.5 is above
        // the ball.
        level.Play("yaw=270 x10");
        Assert.InRange(Velocity.y, -1.9f, -1f); // falling freely it would be -1.96
        level.Play("W Space");
        level.Play("W");
        Assert.True(Velocity.y > 0f);
        level.Play("W x3");
        level.Play("W Space");
        level.Play("W");
        Assert.True(Velocity.x > 2f);

        level.Play("x60");
        level.Play("W x100");
        level.Play("W Space x30");
        Assert.False(level.player.useGravity);
        Assert.Equal(Vector3.zero, Velocity);
        float hanging = Position.y;
        level.Play("S");
        level.Play("x10");
        Assert.True(level.player.useGravity && Position.y < hanging - 0.2f);

        level.Play("x40");
        level.Play("W Space x30");
        level.Play("x1");
        level.Play("W x60");
        // x below -4 is over the ledge, and y 3 is its top, 2.5, plus the radius.
        Assert.True(Position.x < -4f);
        Assert.Equal(3f, Position.y, 3);
    }

    [Fact]
    public void SprayPaintsOnlyTheStatueInFront()
    {
        // Facing -z, statue 0 at z -3 is ahead and statue 1 at z +3 is behind.
        level.Play("Mouse0 yaw=180 x10");
        Assert.InRange(level.player.transform.eulerAngles.y, 179.9f, 180.1f);
        Assert.True(level.spray.isPlaying);
        Assert.Equal(0.2f, level.statues[0].value, 3);
        Assert.Equal(0f, level.statues[1].value);
        // Statue 2 at (3, 1, 3) lies along yaw 45 from the unmoved player, so only the missing tag
        // keeps it at 0.
        level.statues[2].tag = "Untagged";
        level.Play("Mouse0 yaw=45 x10");
        Assert.Equal(0f, level.statues[2].value);
        level.Play("x1");
        Assert.False(level.spray.isPlaying);
    }

    [Fact]
    public void StatueFadesBackOrLightsUpWhenFull()
    {
        level.Play("Mouse0 yaw=180 x10");
        level.Play("x25");
        Assert.Equal(0f, level.statues[0].value);

        level.Play("Mouse0 x55");
        Assert.Equal(Color.white, level.statues[0].GetComponent<MeshRenderer>().material.color);
        Assert.Equal(new Color(1f, 0.8f, 0f, 1f), level.Outline(0));
        level.Play("x25");
        Assert.InRange(level.Glow(0), 1f, 4f);
        level.Play("x30");
        // 5 is the effectSize the Level gives each statue.
        Assert.Equal(5f, level.Glow(0));
        Assert.Equal(0f, level.Glow(1) + level.Glow(2));
    }
}
