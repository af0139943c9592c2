/*
 * Checks password validation one message at a time, and that the retry handler runs an action that
 * succeeds just once.
 */
using Analitico.Helpers;

namespace Analitico.Tests;

public class RulesTests
{
    [Fact]
    public void PasswordRulesEachGiveTheirMessage()
    {
        // Each input breaks one rule: null, 4 and 16 characters against the 6 to 15 range, a
        // leading space, no upper case, no lower case, no digit, no special character, and an ñ.
        // The valid case shows an inner space is allowed.
        Assert.Equal((false, "La Clave no puede estar vacia"), Password.ValidatePassword(null));
        Assert.Equal((false, "La Clave debe ser de entre 6 y 15 caracteres"), Password.ValidatePassword("Ab1!"));
        Assert.Equal((false, "La Clave debe ser de entre 6 y 15 caracteres"), Password.ValidatePassword("Abcdefghij1!xyzw"));
        Assert.Equal((false, "La Clave no puede empezar o terminar con un espacio"), Password.ValidatePassword(" Abc1!x"));
        Assert.Equal((false, "La Clave debe contener al menos una letra mayuscula"), Password.ValidatePassword("abcd1!"));
        Assert.Equal((false, "La Clave debe contener al menos una letra minuscula"), Password.ValidatePassword("ABCD1!"));
        Assert.Equal((false, "La Clave debe contener al menos un numero"), Password.ValidatePassword("Abcde!"));
        Assert.Equal((false, $"La Clave debe contener al menos un caracter especial: {Password.specialCharacters}"), Password.ValidatePassword("Abcde1"));
        Assert.Equal((false, "La Clave contiene caracteres invalidos"), Password.ValidatePassword("Abcd1!ñ"));
        Assert.Equal((true, "Clave valida"), Password.ValidatePassword("Abcd1! x"));
    }

    [Fact]
    public void RetryHandlerRunsAnActionThatSucceedsOnce()
    {
        int runs = 0;
        // Wait blocks until the task ends, so runs is read only after the action has finished.
        new RetryHandler().ExecuteTask(() => { runs++; }).Wait();
        Assert.Equal(1, runs);
    }
}
