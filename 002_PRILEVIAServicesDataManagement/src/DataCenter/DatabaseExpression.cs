using System;
using System.Linq.Expressions;

namespace PRILEVIA.Services.DataManagement.DataCenter
{
    /// <summary>
    /// Выражает экземпляр лямбда функции представленный в форме делегата и в форме отражения функции.
    /// </summary>
    /// <typeparam name="TDelegate">Представление функции в форме делегата.</typeparam>
    public class DatabaseExpression<TDelegate>
    {
        /// <summary>
        /// Представление функции в форме делегата.
        /// </summary>
        public TDelegate Delegate { get; }

        /// <summary>
        /// Представление функции в форме отражения.
        /// </summary>
        public Expression<TDelegate> Expression { get; }

        /// <inheritdoc cref="DatabaseExpression{TDelegate}"/>
        /// <param name="delegate">Лямбда-функция представленная в форме делегата.</param>
        /// <param name="expression">Лямбда-функция представленная в форме отражения.</param>
        public DatabaseExpression(TDelegate @delegate, Expression<TDelegate> expression)
        {
            // Both forms should describe the same condition: the delegate filters cached arrays in
            // memory and the expression is turned into SQL, so if they differ, results change
            // depending on whether data is cached.
            Delegate = @delegate;
            Expression = expression;
        }
    }
}
