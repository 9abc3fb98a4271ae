# Writes the blank placeholder art (one-colour PNGs) and silent WAV clips under Resources/ (see Resources/README.md).
# Sizes are those the screens' layout arithmetic expects in the 1366x768 GUI space. Run: python3 tools/make-placeholders.py
import os, struct, zlib

ROOT = os.path.join(os.path.dirname(os.path.abspath(__file__)), '..', 'Resources')
FULL = (1366, 768)
SLOT = (350, 250)

TEXTURES = {
	# loaded by the start program with Resources.Load (root folder)
	'SplashScreen': FULL, 'EngineLogo': (256, 256), 'PlayerDeadScreen': FULL, 'PlayerAliveScreen': FULL,
	# screen backgrounds (stretched to 1366x768)
	'FrontEnd/MainScreen_01': FULL, 'FrontEnd/MainScreen_02': FULL, 'FrontEnd/CreditsScreen': FULL,
	'FrontEnd/ComingSoonScreen_03': FULL,
	'FrontEnd/HelpScreen1': FULL, 'FrontEnd/HelpScreen2': FULL, 'FrontEnd/HelpScreen3': FULL, 'FrontEnd/HelpScreen4': FULL,
	# drawn centred at their own size
	'FrontEnd/Concepts_01': (1000, 600), 'FrontEnd/Concepts_02': (1000, 600), 'FrontEnd/Concepts_03': (1000, 600),
	'FrontEnd/p_gamepad_reconnect': (600, 200),
	'FrontEnd/m_backplate': (670, 370), 'FrontEnd/p_backplate': (580, 200), 'FrontEnd/Message_box': (1030, 250),
	'FrontEnd/m_backplate_horizontal': (880, 300), 'FrontEnd/m_backplate_vertical': (400, 740),
	'FrontEnd/m_backplate_vertical_active': (400, 740),
	'FrontEnd/m_game_areyousure': (550, 120), 'FrontEnd/m_game_quit_confirm': (550, 120), 'FrontEnd/m_game_delete_conf': (550, 120),
	'FrontEnd/m_credits': (300, 60),
	'FrontEnd/Loading_Text': (300, 60), 'FrontEnd/Loading_01': (100, 100), 'FrontEnd/Loading_02': (100, 100),
	'FrontEnd/Loading_03': (100, 100), 'FrontEnd/Loading_04': (100, 100),
	'FrontEnd/Loading_Bar_Empty': (300, 16), 'FrontEnd/Loading_Bar_Full': (300, 16),
	'FrontEnd/m_new_game_slot': SLOT,
	# item pictures named by GUINAME in gamesettings, and the unlock-level badges of character customization
	'FrontEnd/gui_amira_sword': (240, 240), 'FrontEnd/gui_cragmores_rage': (240, 240), 'FrontEnd/gui_amira_costume': (240, 240),
	'FrontEnd/gui_amira_costume3': (240, 240), 'FrontEnd/item_armor_locked': (240, 240), 'FrontEnd/item_sword_locked': (240, 240), 'FrontEnd/item_unlock_boss_death': (200, 40),
}
# the pop-ups of the first scene, one per name the game asks for (PopUpManager.PopUpIds)
for popup in ['CheckPoint', 'LevelUp', 'NewWeapon', 'NewArmor'] + ['Special%s%s' % (boss, step) for boss in ('Baron', 'Bishop', 'Tombre', 'Frore')
		for step in ('Unlock', 'LevelUp1', 'LevelUp2', 'LevelUp3')]:
	TEXTURES['PopUps/popup_' + popup] = (600, 150)
for chapter, regions in ((1, 3), (2, 4), (3, 3), (4, 3), (5, 2)):
	for region in range(1, regions + 1):
		TEXTURES['FrontEnd/m_chapter_%d_%d_slot' % (chapter, region)] = SLOT
for level in range(2, 26):
	TEXTURES['FrontEnd/item_unlock_level_%d' % level] = (200, 40)
# style backgrounds of the GUISkins, one per size (named gui_WxH)
for w, h in ((160, 72), (300, 80), (400, 90), (370, 70), (300, 76), (350, 250), (380, 70), (100, 60), (200, 80),
		(220, 45), (150, 45), (200, 35), (100, 45), (250, 50), (250, 80), (120, 120), (360, 24), (32, 32), (500, 60),
		(200, 60), (100, 40), (60, 30), (180, 20), (150, 30), (340, 50), (200, 200), (300, 60), (120, 80), (80, 80),
		(340, 64), (300, 24), (64, 64), (128, 128)):
	TEXTURES['Skin/gui_%dx%d' % (w, h)] = (w, h)

CLIPS = {'Amira_MainTheme': 4.0, 'Mus_SnapDragonDemo_2': 4.0, 'Onslaught_Victory': 8.0,
	'Onslaught_death_1': 3.0, 'Onslaught_death_2': 3.0, 'Onslaught_death_3': 3.0}
for name in ('sfx_uiselect', 'sfx_uimove_1', 'sfx_uimove_2', 'sfx_uimove_3', 'sfx_strongsoldier_attack2', 'sfx_selectsword',
		'sfx_selectarmor', 'sfx_levelup', 'sfx_ThunderCrack', 'sfx_ThunderB'):
	CLIPS['Sounds/' + name] = 0.25

def chunk(kind, data):
	return struct.pack('>I', len(data)) + kind + data + struct.pack('>I', zlib.crc32(kind + data) & 0xffffffff)

def png(path, w, h):
	row = b'\0' + b'\x30\x30\x38' * w  # filter byte, then dark grey RGB pixels
	data = b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', w, h, 8, 2, 0, 0, 0))
	data += chunk(b'IDAT', zlib.compress(row * h, 9)) + chunk(b'IEND', b'')
	write(path + '.png', data)

def wav(path, seconds, rate=1000):
	samples = b'\x80' * int(seconds * rate)  # 8-bit silence
	fmt = struct.pack('<HHIIHH', 1, 1, rate, rate, 1, 8)
	body = b'WAVE' + b'fmt ' + struct.pack('<I', len(fmt)) + fmt + b'data' + struct.pack('<I', len(samples)) + samples
	write(path + '.wav', b'RIFF' + struct.pack('<I', len(body)) + body)

def write(path, data):
	path = os.path.join(ROOT, path)
	os.makedirs(os.path.dirname(path), exist_ok=True)
	with open(path, 'wb') as f:
		f.write(data)

for name, (w, h) in TEXTURES.items():
	png(name, w, h)
for name, seconds in CLIPS.items():
	wav(name, seconds)
