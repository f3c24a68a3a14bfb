using security_gear_lib_api.src.Service.FileEncryption;
using Xunit;

namespace tests;

public class EncryptionServiceTests
{
    [Fact]
    public void The_config_password_decrypts_back_to_its_text()
    {
        // The same 4 must be passed to DecryptFileSection to get the text back.
        var encoded = EncryptionService.BaseEncrypt("Senha@123", 4);

        Assert.NotEqual("Senha@123", encoded);
        Assert.Equal("Senha@123", EncryptionService.DecryptFileSection(encoded, 4));
    }
}
