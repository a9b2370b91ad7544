/*
 * Kinds of node; Node switches on this value each frame to choose its gate, clock, display or
 * flip-flop logic.
 */
using UnityEngine;

public enum NodeType {
	AndGate,OrGate,NandGate,NotGate,NorGate,XorGate,XnorGate,BufferGate,
	Lightbulb,HighConstant,LowConstant,Button,Clock05Herz,
	Clock1Herz,Clock2Herz,Clock5Herz,LCD,MemoryCell,
	Clock02Herz,NORSRLatch,NANDSRLatch,SRFlipFlop,DFlipFlop,JKFlipFlop,TFlipFlop,Multiplexer41,Demultiplexer41
}
