namespace tormedex.src.Enumerators;

/// <summary>
/// Different types of cards.
/// </summary>
public enum CardType
{
   /// <summary>
   /// Numbering starts at 1 and the rest follow in order, up to emergencyCard = 9. The default
   /// value 0 is not a member.
   /// </summary>
   normalCard = 1, // Cartão normal, sem privilégios de crachá.
   disabledCard, // Cartão solicitado como desabilitado.
   blocklistCard, // Cartão na lista de bloqueio enviada pela plataforma.
   patrolCard, // Todo cartão de patrulha deve ser cadastrado antes de ser usado.
   hijackCard, // Cartão de sequestro que aciona um alarme ao ser detectado.
   superCard, // Cartão super; após o acesso bem-sucedido, o dispositivo remonta o Estado da Porta.
   visitorCard, // Ao ser apresentado, o dispositivo verifica o e-mail de verificação a ser recuperado do banco de dados, se a autenticação do visitante for permitida.
   dismissingCard, // Quando detectado, qualquer tipo de Atenuador de Alarme (coação, sequestro, cartão de verificação remota) será desativado.
   emergencyCard // Usar em caso de emergências, como fogo, etc.
}
