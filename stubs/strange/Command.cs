// Stand-in for StrangeIoC (strange): commands and the binder that runs them when a signal is dispatched.
using System;
using System.Collections.Generic;
using strange.extensions.command.impl;
using strange.extensions.context.impl;
using strange.extensions.signal.impl;

namespace strange.extensions.command.api
{
	public class CommandBinding
	{
		private readonly Context context;
		private readonly BaseSignal signal;
		private readonly List<Type> commands = new List<Type>();
		private bool sequence;
		internal readonly Action<object[]> listener;

		internal CommandBinding(Context context, BaseSignal signal)
		{
			this.context = context;
			this.signal = signal;
			listener = OnDispatch;
			signal.Add(listener, listener, false);
		}

		public CommandBinding To<C>() where C : Command { commands.Add(typeof(C)); return this; }
		public CommandBinding InSequence() { sequence = true; return this; }

		internal void Unbind() { signal.Remove(listener); }

		private void OnDispatch(object[] args)
		{
			if (sequence)
			{
				RunFrom(0, args);
				return;
			}
			foreach (Type type in commands.ToArray()) Run(type, args);
		}

		// Runs the commands from index on; a retained one continues the sequence when released.
		private void RunFrom(int index, object[] args)
		{
			for (int i = index; i < commands.Count; i++)
			{
				Command command = Run(commands[i], args);
				if (command.retained)
				{
					int next = i + 1;
					command.onRelease = () => RunFrom(next, args);
					return;
				}
			}
		}

		private Command Run(Type type, object[] args)
		{
			Command command = (Command)Activator.CreateInstance(type);
			context.Inject(command, signal.ArgTypes, args);
			command.Execute();
			return command;
		}
	}

	public class CommandBinder
	{
		private readonly Context context;
		private readonly List<CommandBinding> bindings = new List<CommandBinding>();

		internal CommandBinder(Context context) { this.context = context; }

		/// <summary>Binds commands to the signal instance this context injects (a new singleton if none is bound).</summary>
		public CommandBinding Bind<S>() where S : BaseSignal
		{
			if (context.Find(typeof(S)) == null) context.injectionBinder.Bind<S>().ToSingleton();
			CommandBinding binding = new CommandBinding(context, (BaseSignal)context.Find(typeof(S)).GetInstance());
			bindings.Add(binding);
			return binding;
		}

		internal void RemoveAll()
		{
			foreach (CommandBinding binding in bindings) binding.Unbind();
			bindings.Clear();
		}
	}
}

namespace strange.extensions.command.impl
{
	public class Command
	{
		internal bool retained;
		internal Action onRelease;

		public virtual void Execute()
		{
		}

		/// <summary>Keeps a sequence waiting after Execute returns, until Release.</summary>
		public void Retain()
		{
			retained = true;
		}

		public void Release()
		{
			retained = false;
			Action next = onRelease;
			onRelease = null;
			if (next != null) next();
		}
	}
}
