using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
    [Fact]
    public void Menu_start_writes_the_save_a_second_start_loads_it_and_delete_removes_it()
    {
        Host.AddScene(0, "Niveles/0 - Main", () => Scenes.Rig(Initializer.type.menu));
        Host.LoadScene(0);
        Host.Step();
        Assert.True(File.Exists(SaveFile));
        Assert.Empty(Host.errors);

        Scenes.Init(data_path);
        Host.AddScene(0, "Niveles/0 - Main", () => Scenes.Rig(Initializer.type.menu));
        Host.LoadScene(0);
        Assert.True(ValoresGlobales.instance.Load());
        Assert.Equal(4, ValoresGlobales.instance.global_estado.Length);
        Assert.Equal(1f, ValoresGlobales.instance.configuracion_actual.nuevo_volumen);

        ValoresGlobales.instance.DeleteData();
        Assert.False(File.Exists(SaveFile));
        Assert.Equal(-1, ValoresGlobales.instance.last_saved_level);
    }
}
