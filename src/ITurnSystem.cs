/*
 * Publishes turn start, turn end and turn-end-resolve events, each carrying turn change arguments.
 */
using System;

public interface ITurnSystem
{
    public event EventHandler<TurnChangeEventArgs> OnTurnStart; 
    public event EventHandler<TurnChangeEventArgs> OnTurnEnd;
    public event EventHandler<TurnChangeEventArgs> OnTurnEndResolve;

}
